using System;

namespace Deals.Annotations {
  public enum AssertionConditionType {
    /// <summary>
    /// Indicates that the marked parameter should be evaluated to true.
    /// </summary>
    IS_TRUE = 0,
    /// <summary>
    /// Indicates that the marked parameter should be evaluated to false.
    /// </summary>
    IS_FALSE = 1,
    /// <summary>
    /// Indicates that the marked parameter should be evaluated to <c>null</c> value.
    /// </summary>
    IS_NULL = 2,
    /// <summary>
    /// Indicates that the marked parameter should be evaluated to not null value.
    /// </summary>
    IS_NOT_NULL = 3,
  }

  /// <summary>
  /// Values combine bitwise: WithMembers is Itself | Members, which is 3.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags {
    /// <summary>
    /// Default refers to Itself before its declaration; C# allows this, so Default equals 1.
    /// </summary>
    Default = Itself,
    Itself = 1,
    /// <summary>
    /// Members of entity marked with attribute are considered used.
    /// </summary>
    Members = 2,
    /// <summary>
    /// Entity marked with attribute and all its members considered used.
    /// </summary>
    WithMembers = Itself | Members
  }

  [Flags]
  public enum ImplicitUseKindFlags {
    /// <summary>
    /// Default is Access | Assign | InstantiatedWithFixedConstructorSignature, which is 1 | 2 | 4 =
    /// 7.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary>
    /// Only entity marked with attribute considered used.
    /// </summary>
    Access = 1,
    /// <summary>
    /// Indicates implicit assignment to a member
    /// </summary>
    Assign = 2,
    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.<br/>
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>
    /// Indicates implicit instantiation of a type .
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8,
  }

  [Flags]
  public enum CollectionAccessType {
    /// <summary>
    /// Method does not change content of the collection
    /// </summary>
    None = 0,
    Read = 1,
    ModifyExistingContent = 2,
    /// <summary>
    /// UpdatedContent includes ModifyExistingContent, giving 2 | 4 = 6, so a test for bit 2 matches
    /// both.
    /// </summary>
    UpdatedContent = ModifyExistingContent | 4
  }
}
