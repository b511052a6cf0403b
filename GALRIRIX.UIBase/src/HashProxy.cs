using System;
using System.Collections;
using System.Collections.Generic;

namespace GALRIRIX.UIBase
{
	/// <summary>
	/// ICollection wrapper over a Hashtable so XmlSerializer can handle it. It reads items through
	/// the int indexer and Count, and writes them back through Add(DictionaryEntry). The table is
	/// shared, so changes show both ways.
	/// </summary>
	public class HashProxy : ICollection
	{
		private Hashtable _hashTable;
		private IDictionaryEnumerator _enumerator;
		private int _position = -1;

		//Конструктор принимает Hashtable, а не IDictionary интерфейс
		//Используется не явный интерфейс IDictionary, чтобы не увеличивать
		//интерфейс класса.

		public HashProxy(Hashtable ht)
		{
			_hashTable = ht;
			_position = -1;
		}

		//индексатор - для XML сериализации: IDictionary is not supported Exception
		//Это считывает элемент коллекции по порядковому номеру

		public DictionaryEntry this[int index]
		{
			// Index is a position in Hashtable enumeration order, not a key. One enumerator is
			// kept and moved forward, so reading 0, 1, 2… costs one step each, and a lower or
			// repeated index restarts from the beginning. The table must not change between reads.
			get
			{
				if (_enumerator == null)
				{
					_enumerator = _hashTable.GetEnumerator();
				}

				if (index <= _position)
				{
					_enumerator = _hashTable.GetEnumerator();
					_position = -1;
				}

				while (_position < index)
				{
					_enumerator.MoveNext();
					_position++;
				}

				return _enumerator.Entry;
			}
		}

		//Позволяет добавить новый элемент в коллекцию.

		public void Add(DictionaryEntry de)
		{
			// An existing key is overwritten, not duplicated.
			_hashTable[de.Key] = de.Value;
		}

		//Возвращает количество элементов в коллекции
		//Implements ICollection's interface member
		public int Count
		{
			get
			{
				return _hashTable.Count;
			}
		}

		//Поддерживается ли синхронность в коллекции
		//Implements ICollection's interface member
		public bool IsSynchronized
		{
			get
			{
				return _hashTable.IsSynchronized;
			}
		}

		//возвращает Hashtable-объект для синхронизации
		//Implements ICollection's interface member
		public object SyncRoot
		{
			get
			{
				return _hashTable.SyncRoot;
			}
		}

		//Копирует список в массив начиная со стартового индекса
		//Implements ICollection's interface member
		public void CopyTo(System.Array array, int index)
		{
			_hashTable.CopyTo(array, index);
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return _hashTable.GetEnumerator();
		}

		#endregion
	}
}
