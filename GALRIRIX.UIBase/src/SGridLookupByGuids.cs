/*
 * Abstract grid lookup that keeps the caller's Guid list by reference, not as a copy.
 */
using System;
using System.Collections.Generic;

namespace GALRIRIX.UIBase
{
	public abstract class SGridLookupByGuids : SGridLookup
	{
		public List<Guid> Guids { get; protected set; }

		public SGridLookupByGuids(string title, List<Guid> guids) : base(title)
		{
			Guids = guids;
		}
	}
}
