using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace GALRIRIX.ReportLib
{
    /// <summary>
    /// Вид элемента шаблона: логический (группа реквизитов) или стандартный (данные отчёта).
    /// </summary>
    public enum ElementKind
    {
        Logical,
        Standard
    }

    /// <summary>
    /// Реквизит элемента: значение, которое подставляется в шаблон вместо {{Элемент.Реквизит}}.
    /// </summary>
    public interface IAttribute
    {
        string Name { get; }
        string Value { get; }
        void Eval(string value);
    }

    public class Attribute : IAttribute
    {
        public Attribute(string name, string defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
            Value = defaultValue;
        }

        public string Name { get; private set; }
        public string DefaultValue { get; private set; }
        public string Value { get; private set; }

        public void Eval(string value)
        {
            Value = value;
        }

        internal void Reset()
        {
            Value = DefaultValue;
        }
    }

    /// <summary>
    /// Marks a field of type Attribute that the element creates itself, under the given name and
    /// default value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ElementAttribute : System.Attribute
    {
        public ElementAttribute(string name, string defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; private set; }
        public string DefaultValue { get; private set; }
    }

    /// <summary>
    /// Элемент шаблона: именованный набор реквизитов и дочерних элементов, заполняемый из
    /// контекста документа в _Eval.
    /// </summary>
    public class Element
    {
        private readonly List<Attribute> _attributes = new List<Attribute>();
        private readonly List<Element> _children = new List<Element>();
        // The attributes declared by [ElementAttribute] fields come first and stay; those made by
        // CreateAttribute during an evaluation are dropped before the next one.
        private readonly int _fieldAttributes;

        public Element(string name, ElementKind kind, string desc)
        {
            Name = name;
            Kind = kind;
            Description = desc;

            for (Type type = GetType(); type != null && type != typeof(Element); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var mark = (ElementAttribute)System.Attribute.GetCustomAttribute(field, typeof(ElementAttribute));
                    if (mark == null || !typeof(Attribute).IsAssignableFrom(field.FieldType))
                        continue;
                    var attribute = new Attribute(mark.Name, mark.DefaultValue);
                    field.SetValue(this, attribute);
                    _attributes.Add(attribute);
                }
            }
            _fieldAttributes = _attributes.Count;
        }

        public string Name { get; private set; }
        public ElementKind Kind { get; private set; }
        public string Description { get; private set; }

        /// <summary>Заполняет элемент из контекста, затем его дочерние элементы.</summary>
        public void Eval(object context)
        {
            _children.Clear();
            _attributes.RemoveRange(_fieldAttributes, _attributes.Count - _fieldAttributes);
            foreach (var attribute in _attributes)
                attribute.Reset();

            _Eval(context);

            foreach (var child in _children.ToArray())
                child.Eval(context);
        }

        protected virtual void _Eval(object context)
        {
        }

        public void AppendChild(Element element)
        {
            _children.Add(element);
        }

        public void CreateAttribute(string name, string defaultValue)
        {
            _attributes.Add(new Attribute(name, defaultValue));
        }

        public IEnumerable GetAttributes()
        {
            return _attributes;
        }

        /// <summary>
        /// Value of the path parts[index..]: child element names, then an attribute name; null when
        /// the element has no such child or attribute. The first match wins.
        /// </summary>
        internal string Resolve(string[] parts, int index)
        {
            if (index == parts.Length - 1)
            {
                var attribute = _attributes.Find(a => string.Equals(a.Name, parts[index], StringComparison.OrdinalIgnoreCase));
                return attribute == null ? null : attribute.Value;
            }
            var child = _children.Find(c => string.Equals(c.Name, parts[index], StringComparison.OrdinalIgnoreCase));
            return child == null ? null : child.Resolve(parts, index + 1);
        }
    }

    /// <summary>
    /// Реестр типов элементов: имя элемента в шаблоне → класс элемента.
    /// </summary>
    public sealed class ElementFactory
    {
        public static readonly ElementFactory TheInstance = new ElementFactory();

        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public void Register(string name, Type type)
        {
            _types[name] = type;
        }

        internal bool IsRegistered(string name)
        {
            return _types.ContainsKey(name);
        }

        /// <summary>A new element of the type registered under the name; null when none is.</summary>
        internal Element Create(string name)
        {
            Type type;
            return _types.TryGetValue(name, out type) ? (Element)Activator.CreateInstance(type) : null;
        }
    }
}

namespace GALRIRIX.ReportLib.OfficeAddin
{
    public enum ActionTypes
    {
        Default,
        Separator
    }

    /// <summary>
    /// Пункт меню надстройки Office, через который пользователь вставляет элемент или реквизит в
    /// шаблон. Written as [Action(...)] in the element classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, Inherited = false)]
    public class ActionAttribute : System.Attribute
    {
        public ActionAttribute(string caption) : this(caption, null, ActionTypes.Default)
        {
        }

        public ActionAttribute(string caption, string name) : this(caption, name, ActionTypes.Default)
        {
        }

        public ActionAttribute(string caption, string name, ActionTypes type)
        {
            Caption = caption;
            Name = name;
            Type = type;
        }

        public string Caption { get; private set; }
        public string Name { get; private set; }
        public ActionTypes Type { get; private set; }
    }
}
