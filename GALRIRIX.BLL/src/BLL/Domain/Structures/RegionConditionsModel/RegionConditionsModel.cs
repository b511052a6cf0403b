/*
 * Models a region conditions response as a three-level tree: groups hold named lists of items,
 * each item has a code and a list of characteristics, and each characteristic has its own code, an
 * integer level, rating strings and a date.
 */
using System.Collections.Generic;

namespace GALRIRIX.BLL.Domain.Structures.RegionConditionsModel
{
	public class Code
    {
        public string code { get; set; }
        public string description { get; set; }
    }

    public class Char
    {
        public Code code { get; set; }
        public int level { get; set; }
        public string ratePoints { get; set; }
        public string rateLevel { get; set; }
        public string date { get; set; }
    }

    public class Item
    {
        public Code code { get; set; }
        public List<Char> chars { get; set; }
    }

    public class GroupItem
    {
        public string groupName { get; set; }
        public List<Item> items { get; set; }
    }

    public class RegionConditionsModel: IUsedForCounterpartyAnalysisResponse
    {
        public List<GroupItem> groups { get; set; }
    }
}
