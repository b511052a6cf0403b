using System;
using System.Collections.Generic;

namespace Deals.Annotations {
  /// <summary>
  /// ASP.NET MVC attribute that allows Resharper to detect urls like <c>return RedirectToAction("Foo", "Bar");</c> as usages of MVC actions
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
  public sealed class AspMvcActionSelectorAttribute : Attribute {
    /// <summary>
    /// Exists only so the attribute can be applied without arguments; it carries no data.
    /// </summary>
    public AspMvcActionSelectorAttribute() {}
  }
  /// <summary>
  /// Visual studio attribute allowing to specify allowed values for html attributes.
  /// </summary>
  /// <example>
  /// <code>
  /// <input type="submit" @encType="multipart/form-data" /> 
  /// </code>
  /// See also http://msdn.microsoft.com/en-us/library/ff724275%28v=vs.100%29.aspx.
  /// </example>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
  public sealed class HtmlElementAttributesAttribute : Attribute {
    /// <summary>
    /// Leaves Name null; use the other constructor when a specific attribute name applies.
    /// </summary>
    public HtmlElementAttributesAttribute() {}
    public HtmlElementAttributesAttribute(string name) {
      Name = name;
    }

    /// <summary>
    /// Set only through the constructor, so an applied attribute's value cannot change afterwards.
    /// </summary>
    public string Name { get; private set; }
  }

  /// <summary>
  /// Visual studio attribute allowing to specify specific html attribute name.
  /// </summary>
  /// <example>
  /// <code>
  /// <script type="text/javascript">
  ///    document[@HtmlAttributeValue("test")] = 42;
  /// </script>
  /// </code>
  /// </example> 
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
  public sealed class HtmlAttributeValueAttribute : Attribute {
    /// <summary>
    /// The name is stored as given; NotNull here is an analysis hint and nothing checks it at
    /// runtime.
    /// </summary>
    public HtmlAttributeValueAttribute([NotNull] string name) {
      Name = name;
    }

    [NotNull]
    public string Name { get; private set; }
  }

  /// <summary>
  /// Razor attribute. Indicates that passed to tag helper expression is a razor section. 
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class RazorSectionAttribute : Attribute {}

  /// <summary>
  /// Indicates how method, constructor invocation or property access
  /// over collection type affects the contents of the collection.
  /// Use <see cref="CollectionAccessType"/> to specify the access type.
  /// <remarks>
  /// Using this attribute only makes sense if all collection methods are marked with this attribute.
  /// </remarks> 
  /// </summary>
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class CollectionAccessAttribute : Attribute {
    /// <summary>
    /// The value may combine several CollectionAccessType flags, for example Read together with
    /// ModifyExistingContent.
    /// </summary>
    public CollectionAccessAttribute(CollectionAccessType collectionAccessType) {
      CollectionAccessType = collectionAccessType;
    }

    public CollectionAccessType CollectionAccessType { get; private set; }
  }
  /// <summary>
  /// Assertion methods using (may) affect value of the annotated entity 
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class AssertionMethodAttribute : Attribute {}

  /// <summary>
  /// Parameter-only; ConditionType says which evaluated value of the argument lets execution
  /// continue past the assertion.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AssertionConditionAttribute : Attribute {
    public AssertionConditionAttribute(AssertionConditionType conditionType) {
      ConditionType = conditionType;
    }

    public AssertionConditionType ConditionType { get; private set; }
  }
  /// <summary>
  /// Method terminates control flow
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
  public sealed class TerminatesProgramAttribute : Attribute {}
  /// <summary>
  /// Specify this attribute on a method and it will appear in LINQ tunnels detection.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class LinqTunnelAttribute : Attribute {}
  /// <summary>
  /// Applies only to parameters and carries no data of its own.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class NoEnumerationAttribute : Attribute {}
  /// <summary>
  /// Indicates the method is supply regex pattern
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class RegexPatternAttribute : Attribute {}
  /// <summary>
  /// XAML attribute. Apply this attribute to your custom DependencyProperties to allow them participate in binding analysis
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class XamlItemsControlAttribute : Attribute {}
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class XamlItemBindingOfItemsControlAttribute : Attribute {}

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class AspDataFieldAttribute : Attribute {}
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class AspDataFieldsAttribute : Attribute {}

  /// <summary>
  /// ASP.NET composite control attribute (indicates an injection point for a control)<br/>
  /// <example>   [ParseChildren(true)]<br/>
  /// public class MyPanel : Panel<br/>
  /// {<br/>
  /// [PersistenceMode(PersistenceMode.InnerProperty)]<br/>
  /// [AspChildControlType("itemTemplate", typeof(ITemplate))]<br/>
  /// public List<MyItem> Items {<br/>
  /// get {...}<br/>
  /// }<br/>
  /// }</example>
  ///</summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class AspChildControlTypeAttribute : Attribute {
    /// <summary>
    /// Both values are stored unchecked; AllowMultiple lets one class declare several tag-to-type
    /// pairs.
    /// </summary>
    public AspChildControlTypeAttribute(string tagName, Type controlType) {
      TagName = tagName;
      ControlType = controlType;
    }

    public string TagName { get; private set; }
    public Type ControlType { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public sealed class AspMethodPropertyAttribute : Attribute {}

  /// <summary>
  /// Can be repeated on one class, with one instance per required attribute name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class AspRequiredAttributeAttribute : Attribute {
    public AspRequiredAttributeAttribute([NotNull] string attribute) {
      Attribute = attribute;
    }

    public string Attribute { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public sealed class AspTypePropertyAttribute : Attribute {
    public AspTypePropertyAttribute(bool createConstructorReferences) {
      CreateConstructorReferences = createConstructorReferences;
    }

    /// Provide reference to constructors
    /// Otherwise only types are provided
    public bool CreateConstructorReferences { get; private set; }
  }

  /// <summary>
  /// Razor attribute. Imports specified namespace.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorImportNamespaceAttribute : Attribute {
    /// <summary>
    /// Assembly-level and repeatable, so each imported namespace needs its own instance.
    /// </summary>
    public RazorImportNamespaceAttribute(string name) {
      Name = name;
    }

    public string Name { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorInjectionAttribute : Attribute {
    /// <summary>
    /// Both arguments are kept as plain strings; the type is named rather than given as a Type, so
    /// nothing resolves it at compile time.
    /// </summary>
    public RazorInjectionAttribute(string type, string fieldName) {
      Type = type;
      FieldName = fieldName;
    }

    public string Type { get; private set; }
    public string FieldName { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorHelperCommonAttribute : Attribute {}

  [AttributeUsage(AttributeTargets.Property)]
  public sealed class RazorLayoutAttribute : Attribute {}

  /// <summary>
  /// These markers carry no data; each applies only to the single target kind given in its
  /// AttributeUsage.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorWriteLiteralMethodAttribute : Attribute {}

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class RazorWriteMethodAttribute : Attribute {}

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class RazorWriteMethodParameterAttribute : Attribute {}
}
