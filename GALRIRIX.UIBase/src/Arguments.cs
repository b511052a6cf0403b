/*
 * Argument objects that a page state receives through SBaseState.LoadData, each carrying the
 * identifiers for one kind of page. PageArgs captures a state's Arguments and ContextId so that
 * Replay can write them back onto a state later. Every class keeps a parameterless constructor and
 * public settable properties, which XmlSerializer needs.
 */
using System;
using System.Xml.Serialization;

namespace GALRIRIX.UIBase
{
	public class Arguments
	{
	}

	[Serializable]
	public class CardArgs : Arguments
	{
		public Guid ObjectId { get; set; }

		public CardArgs()
		{
		}

		public CardArgs(Guid id)
		{
			ObjectId = id;
		}
	}

	[Serializable]
	public class BankrupsyArgs : Arguments
	{
		public Guid ObjectId { get; set; }

		public BankrupsyArgs()
		{
		}

		public BankrupsyArgs(Guid id)
		{
			ObjectId = id;
		}
	}

	[Serializable]
	public class DependProcListArgs : Arguments
	{
		public Guid ProjectId { get; set; }

		/// <summary>
		/// Has no public setter, so it is set only by the two-argument constructor or by
		/// subclasses.
		/// </summary>
		protected Guid _firstSelectedId;

		public Guid FirstSelectedId
		{
			get { return _firstSelectedId; }
		}

		public DependProcListArgs()
		{
		}

		public DependProcListArgs(Guid procId)
		{
			ProjectId = procId;
		}

		public DependProcListArgs(Guid procId, Guid selectId)
			: this(procId)
		{
			_firstSelectedId = selectId;
		}
	}

	[Serializable]
	public class FinAnalysisArgs : Arguments
	{
		public Guid FinAnalysisId { get; set; }

		public FinAnalysisArgs()
		{
		}

		public FinAnalysisArgs(Guid finId)
		{
			FinAnalysisId = finId;
		}
	}

	[Serializable]
	[XmlInclude(typeof(OperationListKind))]
	public class OperationCardArgs : CardArgs
	{
		public OperationListKind ListKind { get; set; }

		public OperationCardArgs()
		{
		}

		/// <summary>
		/// Sets ListKind to OperationListKind.All; the two-argument constructor chains here and
		/// then overwrites it.
		/// </summary>
		public OperationCardArgs(Guid id)
			: base(id)
		{
			ListKind = OperationListKind.All;
		}

		public OperationCardArgs(Guid id, OperationListKind listKind)
			: this(id)
		{
			ListKind = listKind;
		}
	}

	[Serializable]
	public class PageArgs
	{
		public Arguments Arguments { get; set; }

		public Guid ContextId { get; set; }

		public PageArgs()
		{
		}

		public PageArgs(SBaseState state)
		{
			Arguments = state.Arguments;
			ContextId = state.ContextId;
		}

		/// <summary>
		/// The inverse of the SBaseState constructor: it overwrites the state's Arguments and
		/// ContextId with the stored values, sharing the same Arguments reference.
		/// </summary>
		public void Replay(SBaseState state)
		{
			state.Arguments = Arguments;
			state.ContextId = ContextId;
		}
	}
}
