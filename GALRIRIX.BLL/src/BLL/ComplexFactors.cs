using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALRIRIX.BLL;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Описывает зависимый фактор анализа, состоящий несколько лет
    /// </summary>
    public class FactorValueDependence
    {
        private object _Tag;
        private FactorType _FactorType = FactorType.Number;
        /// <summary>
        /// Название зависимости
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Значения зависимости
        /// </summary>
        public List<ComplexFactorValue> Values { get; set; }
        /// <summary>
        /// Свойства зависимости для доступа к объекту
        /// </summary>
        public object Tag { get { return _Tag; } set { _Tag = value; } }
        /// <summary>
        /// Тип фактора - проценты, рубли, число (по умолчанию)
        /// </summary>
        public FactorType FactorType { get { return _FactorType; } set { _FactorType = value; } }

        public FactorValueDependence()
        {
            Name = string.Empty;
            Values = new List<ComplexFactorValue>();
        }
    }

    /// <summary>
    /// Определяет зависимость построения (в некоторых случаях) из значения строки/строк баланса
    /// </summary>
    public class DependenceOfBalance : IDependence
    {
        FCode _code;

        /// <summary>
        /// Создать зависимость из баланса
        /// </summary>
        /// <param name="code">код строки в балансе</param>
        /// <param name="name">имя зависимости</param>
        public DependenceOfBalance(FCode code, string name)
        {
            _code = code;
            Name = name;
        }

        /// <summary>
        /// Создать зависимость из баланса
        /// </summary>
        /// <param name="code">код строки в балансе</param>
        /// <param name="name">имя зависимости формируется стандартным образом</param>
        public DependenceOfBalance(FCode code) : this(code, string.Format("стр.{0}", (int)code)) { }


        public decimal GetValue(CPeriod period)
        {
            // Reads the value of balance line _code from the period. The type is always Money.
            return period[_code];
        }


        public object Tag { get; set; }
        public string Name { get; private set; }
        public FactorType FactorType { get { return FactorType.Money; } }
    }


    /// <summary>
    /// Определяет зависимость построения (в некоторых случаях) из значения фактора
    /// </summary>
    public class DependenceOfFactor : IDependence
    {
        string _parameterName;

        /// <summary>
        /// Создать зависимость из фактора
        /// </summary>
        /// <param name="parameterName">имя свойства, описывающего сложный фактор</param>
        public DependenceOfFactor(string parameterName)
        {
            _parameterName = parameterName;
        }

        private ComplexFactorInfo GetComplexFactorInfo(string parameterName)
        {
            return CPeriod.Factors.FirstOrDefault(f => f.Property == parameterName);
        }

        public decimal GetValue(CPeriod period)
        {
            return period.ComplexFactor(_parameterName);
        }


        private ComplexFactorInfo _Factor;
        private ComplexFactorInfo Factor
        {
            get
            {
                // The factor is looked up lazily by its Property name. If none matches, Name and
                // FactorType throw NullReferenceException.
                if (_Factor == null) _Factor = GetComplexFactorInfo(_parameterName);
                return _Factor;
            }
        }

        public object Tag { get { return Factor; } }
        public string Name { get { return Factor.Name; } }
        public FactorType FactorType { get { return Factor.FactorType; } }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ComplexFactor : Attribute
    {
        public string FullName { get; set; }
        public bool IsExclude { get; set; }
        public FactorType FactorType { get; set; }
        public FComplexFactorGroup Group { get; set; }

        public ComplexFactor(string fullname, FComplexFactorGroup group) : this(fullname, false, FactorType.Money, group) { }
        public ComplexFactor(string fullname, bool isExclude, FComplexFactorGroup group) : this(fullname, isExclude, FactorType.Money, group) { }
        public ComplexFactor(string fullname, FactorType type, FComplexFactorGroup group) : this(fullname, false, type, group) { }

        public ComplexFactor(string fullname, bool isExclude, FactorType type, FComplexFactorGroup group)
        {
            FullName = fullname;
            IsExclude = isExclude;
            FactorType = type;
            Group = group;
        }

        /// <summary>
        /// Описывание формулы
        /// </summary>
        public virtual string GetFormula(bool IsFullBalance)
        {
            return string.Empty;
        }

        /// <summary>
        /// Полное описание формулы
        /// </summary>
        public virtual string GetFormulaDescription(bool IsFullBalance)
        {
            return string.Empty;
        }

        /// <summary>
        /// Описание построения формулы.
        /// <remarks>Текст, появляющейся при наведении указателя мыши на соответствующий <see cref="ColumnHeader">заголовок</see>. Либо вместо них, если это просто информация.</remarks>
        /// </summary>
        public virtual string GetDescription(bool IsFullBalance)
        {
            return string.Empty;
        }


        public virtual IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            return new IDependence[0];
        }

        /// <summary>
        /// Описание зависимостей
        /// </summary>
        public virtual IEnumerable<FactorValueDependence> GetDependencies(IEnumerable<CPeriod> periods, bool IsFullBalance)
        {
            // dependencies may be a lazy sequence. It is enumerated by Count and then twice more
            // below.
            var dependencies = GetDependenciesCollection(IsFullBalance);
            if (dependencies.Count() == 0)
                return new FactorValueDependence[0];

            var list = new List<FactorValueDependence>();

            
            list.AddRange(
                dependencies
                .Select(d => new FactorValueDependence() { Name = d.Name, FactorType = d.FactorType })
            );
            foreach (var dependence in dependencies)
            {
                // Matching is by Name. When two dependencies share a name, every set of values is
                // added to the first entry, and the later entries stay empty.
                var fValue = list.FirstOrDefault(d => d.Name == dependence.Name);

                fValue.Values.AddRange(
                    periods.Select(period => new ComplexFactorValue() { Date = period.Date, Value = (double)dependence.GetValue(period) })
                );
                fValue.Tag = dependence.Tag;

                
            }

            return list;
        }
    }

}
