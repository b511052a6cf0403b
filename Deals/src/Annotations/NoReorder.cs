using System;

namespace Deals.Annotations
{
    /**
	 * Important rule: "SplitByRegions class member reordering is not applicable for an entity with partial hierarchy."
	 * @see http://confluence.jetbrains.com/display/ReSharper/ReOrder+and+CleanupCode#ReOrderandCleanupCode-SplitClassesoverRegions
	 * 
	 * There are several cases:
	 * 1. Base "not partial" class
	 * 2. Intermediate "not partial" class
	 * 3. Derived "not partial" class with "no re-order" attribute
	 * 4. Derived "not partial" class without "no re-order" attribute
	 */
	[AttributeUsage(AttributeTargets.All)] 
    public sealed class NoReorder : Attribute 
    {
    }
}
