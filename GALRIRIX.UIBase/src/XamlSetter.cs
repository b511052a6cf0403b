/*
 * Changes component-model metadata at run time. BindingSave picks which type converter is
 * registered on BindingExpression. The SetAttribute overloads rebuild descriptors for named
 * properties of a type or of one instance, each with one attribute replaced by type. They then
 * register a CustomProvider built on the current provider and remove the old one from that target.
 * The provider hands out CustomDescriptor, which merges the rebuilt descriptors into the parent's
 * property list so every other property keeps its metadata.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Добавляет атрибуты метаданным свойства элемента десериализованного из Xaml путем смены ExpressionConverter на BindingConverter
    /// <para>ВАЖНО: Обязательно выполнить метод BindingSave(true) в конструкторе класса окна или BindingSave(false) в конструкторе app.xaml</para>
    /// <para>Потому что не понятно что творит этот конвертер</para>
    /// </summary>
    public static class XamlSetter
    {
        public static void BindingSave(bool enable)
        {
            // True registers the nested BindingConverter, which turns a binding expression into
            // its Binding; false registers the stock ExpressionConverter.
            if (enable)
                TypeDescriptor.AddAttributes(typeof(BindingExpression), new TypeConverterAttribute(typeof(BindingConverter)));
            else
                TypeDescriptor.AddAttributes(typeof(BindingExpression), new TypeConverterAttribute(typeof(ExpressionConverter)));
        }
        /// <summary>
        /// Устанавливает атрибуты для всех экземпляров типа. Перезаписывает уже имеющиеся у свойств атрибуты такого типа. 
        /// <para>Нельзя применять на контролах с XAML привязками, если нужно только для одного экземпляра </para>
        /// <para>для этого есть <c>TypeDescriptor.AddAttributes()</c></para> 
        /// </summary>
        /// <param name="attribute">параметр в виде атрибута</param>
        public static void SetAttribute(Type type, string propertyName, Attribute attribute)
        {
            // The current provider is captured before anything changes, because it becomes the
            // parent the new provider delegates to.
            TypeDescriptionProvider typeProvider = TypeDescriptor.GetProvider(type);
            // The match is case-sensitive. If no property has this name, Find returns null and the
            // next line throws.
            PropertyDescriptor propDescriptor = TypeDescriptor.GetProperties(type).Find(propertyName, false);
            Attribute[] ds = new Attribute[propDescriptor.Attributes.Count];
            propDescriptor.Attributes.CopyTo(ds, 0);
            List<Attribute> attributes = ds.ToList();
            // Matching is by exact runtime type. Example: a property with Browsable(true) and
            // Category("A"), given Category("B"), ends with Browsable(true) and Category("B"). A
            // subclass of CategoryAttribute would not remove Category("A").
            attributes.RemoveAll(a => a.GetType() == attribute.GetType());
            attributes.Add(attribute);
            PropertyDescriptor pd = TypeDescriptor.CreateProperty(type, propDescriptor.Name, propDescriptor.PropertyType, attributes.ToArray());
            // The new provider keeps typeProvider as its parent, so descriptors for all other
            // members still come from it. A later call wraps this provider in turn and layers its
            // changes on top.
            TypeDescriptor.AddProvider(new CustomProvider(typeProvider, new PropertyDescriptor[] { pd }), type);
            TypeDescriptor.RemoveProvider(typeProvider, type);

        }
        /// <summary>
        /// Устанавливает атрибуты для конкретного экземпляра. Перезаписывает уже имеющиеся у свойств атрибуты такого типа.
        /// </summary>
        /// <param name="attribute">параметр в виде атрибута</param>
        public static void SetAttribute(object instance, string propertyName, Attribute attribute)
        {
            // The per-instance path uses the instance overloads of TypeDescriptor, so other
            // objects of the same type are not affected.
            TypeDescriptionProvider typeProvider = TypeDescriptor.GetProvider(instance);
            PropertyDescriptor propDescriptor = TypeDescriptor.GetProperties(instance).Find(propertyName, false);
            Attribute[] ds = new Attribute[propDescriptor.Attributes.Count];
            propDescriptor.Attributes.CopyTo(ds, 0);
            List<Attribute> attributes = ds.ToList();
            attributes.RemoveAll(a => a.GetType() == attribute.GetType());
            attributes.Add(attribute);
            // The descriptor is created against the instance's runtime type, not a declared type.
            PropertyDescriptor pd = TypeDescriptor.CreateProperty(instance.GetType(), propDescriptor.Name, propDescriptor.PropertyType, attributes.ToArray());
            TypeDescriptor.AddProvider(new CustomProvider(typeProvider, new PropertyDescriptor[] { pd }), instance);
            TypeDescriptor.RemoveProvider(typeProvider, instance);

        }
        /// <summary>
        /// Устанавливает атрибуты для всех экземпляров типа. Перезаписывает уже имеющиеся у свойств атрибуты такого типа. 
        /// <para>Нельзя применять на контролах с XAML привязками, если нужно только для одного экземпляра</para> 
        /// <para>для этого есть <c>TypeDescriptor.AddAttributes()</c></para> 
        /// </summary>
        /// <param name="names">имена свойств</param>
        /// <param name="attributes">параметры в виде атрибутов</param>
        public static void SetAttribute(Type type, string[] names, Attribute[] attributes)
        {
            // Names and attributes are paired by index, so mismatched lengths throw before any
            // metadata is touched.
            if (names.Length != attributes.Length)
                throw new Exception("Количество имён параметров не соответствует количеству атрибутов");
            TypeDescriptionProvider typeProvider = TypeDescriptor.GetProvider(type);
            List<PropertyDescriptor> pd = new List<PropertyDescriptor>();

            for (int i = 0; i < names.Length; i++)
            {
                // Lookup always goes to the unchanged type metadata, so naming one property twice
                // keeps only the last rebuilt descriptor's attribute change. Both descriptors are
                // still handed to the provider.
                PropertyDescriptor propDescriptor = TypeDescriptor.GetProperties(type).Find(names[i], false);
                Attribute[] ds = new Attribute[propDescriptor.Attributes.Count];
                propDescriptor.Attributes.CopyTo(ds, 0);
                List<Attribute> attribute = ds.ToList();
                attribute.RemoveAll(a => a.GetType() == attributes[i].GetType());
                attribute.Add(attributes[i]);
                PropertyDescriptor pdcr = TypeDescriptor.CreateProperty(type, propDescriptor.Name, propDescriptor.PropertyType, attribute.ToArray());
                pd.Add(pdcr);
            }
            // One provider carries every rebuilt descriptor. With empty arrays the provider is
            // still installed, with nothing to replace.
            TypeDescriptor.AddProvider(new CustomProvider(typeProvider, pd.ToArray()), type);
            TypeDescriptor.RemoveProvider(typeProvider, type);

        }
        /// <summary>
        /// Устанавливает атрибуты для конкретного экземпляра. Перезаписывает уже имеющиеся у свойств атрибуты такого типа.
        /// </summary>
        /// <param name="names">имена свойств</param>
        /// <param name="attributes">параметры в виде атрибутов</param>
        public static void SetAttribute(object instance, string[] names, Attribute[] attributes)
        {
            if (names.Length != attributes.Length)
                throw new Exception("Количество имён параметров не соответствует количеству атрибутов");
            TypeDescriptionProvider typeProvider = TypeDescriptor.GetProvider(instance);
            List<PropertyDescriptor> pd = new List<PropertyDescriptor>();

            for (int i = 0; i < names.Length; i++)
            {
                // Property lookup here uses the instance, so earlier per-instance changes count as
                // the starting attributes.
                PropertyDescriptor propDescriptor = TypeDescriptor.GetProperties(instance).Find(names[i], false);
                Attribute[] ds = new Attribute[propDescriptor.Attributes.Count];
                propDescriptor.Attributes.CopyTo(ds, 0);
                List<Attribute> attribute = ds.ToList();
                attribute.RemoveAll(a => a.GetType() == attributes[i].GetType());
                attribute.Add(attributes[i]);
                PropertyDescriptor pdcr = TypeDescriptor.CreateProperty(instance.GetType(), propDescriptor.Name, propDescriptor.PropertyType, attribute.ToArray());
                pd.Add(pdcr);
            }
            // Only this object gets the new provider. Other instances of the type keep the old
            // metadata.
            TypeDescriptor.AddProvider(new CustomProvider(typeProvider, pd.ToArray()), instance);
            TypeDescriptor.RemoveProvider(typeProvider, instance);

        }
        #region Поставщик атрибутов
        private class CustomProvider : TypeDescriptionProvider
        {
            private PropertyDescriptor[] pds;
            /// <summary>
            /// The base constructor keeps the parent provider, and base.GetTypeDescriptor below
            /// delegates to it.
            /// </summary>
            public CustomProvider(TypeDescriptionProvider parent, PropertyDescriptor[] properties) : base(parent)
            {
                pds = properties;
            }
            public override System.ComponentModel.ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                // Each request wraps the parent's descriptor, so only properties are altered.
                // Attributes, events and converters pass through unchanged.
                return new CustomDescriptor(base.GetTypeDescriptor(objectType, instance), pds);
            }
        }
        // Это требуется для сохранения свойств которые не меняются приоставке провайдера.
        // Провайдер сам по себе разом уничтожает все атрибуты, а нам нужно только добавить и перезаписать
        private class CustomDescriptor : CustomTypeDescriptor
        {
            private ICustomTypeDescriptor ctd;
            private PropertyDescriptor[] pds;
            public CustomDescriptor(ICustomTypeDescriptor parent, PropertyDescriptor[] propertyes) : base(parent)
            {
                ctd = parent;
                pds = propertyes;
            }
            /// <summary>
            /// The parent's list is copied into an array and then a list so entries can be removed
            /// and appended. The PropertyDescriptorCollection itself is not edited.
            /// </summary>
            public override PropertyDescriptorCollection GetProperties()
            {
                PropertyDescriptor[] properties = new PropertyDescriptor[ctd.GetProperties().Count];
                ctd.GetProperties().CopyTo(properties, 0);
                List<PropertyDescriptor> list = properties.ToList();
                // Parent entries whose names were rebuilt are dropped first, so each name appears
                // once. Example: parent holds Width and Height, and pds holds Height. The result
                // is the parent's Width, then the rebuilt Height.
                list.RemoveAll(p => GetNotPropertied(p));
                list.AddRange(pds);
                return new PropertyDescriptorCollection(list.ToArray());
            }
            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                PropertyDescriptor[] properties = new PropertyDescriptor[ctd.GetProperties(attributes).Count];
                ctd.GetProperties(attributes).CopyTo(properties, 0);
                List<PropertyDescriptor> list = properties.ToList();
                list.RemoveAll(p => GetNotPropertied(p));
                // The rebuilt descriptors are appended whether or not they match the attribute
                // filter passed in.
                list.AddRange(pds);
                return new PropertyDescriptorCollection(list.ToArray());
            }
            /// <summary>
            /// For k rebuilt descriptors, this method runs k name lookups against the parent for
            /// each property it checks.
            /// </summary>
            private bool GetNotPropertied(PropertyDescriptor p)
            {
                foreach (var pd in pds)
                    if (p == ctd.GetProperties().Find(pd.Name, false))
                        return true;
                return false;
            }
        }
        #endregion
        #region Кастомный классконверт для чтения для bindings
        private class BindingConverter : ExpressionConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                // Only MarkupExtension is reported as a target. The base class is not consulted
                // for other types.
                return destinationType == typeof(MarkupExtension);
            }
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // Other target types fall through to the stock ExpressionConverter behaviour.
                if (destinationType != typeof(MarkupExtension)) return base.ConvertTo(context, culture, value, destinationType);

                BindingExpression expression = value as BindingExpression;

                // Any value that is not a BindingExpression, null included, throws a bare
                // Exception.
                if (expression == null)
                    throw new Exception();
                // The Binding that created the expression is returned as the markup extension,
                // instead of the expression itself.
                return expression.ParentBinding;
            }
        }

        #endregion
    }
}
