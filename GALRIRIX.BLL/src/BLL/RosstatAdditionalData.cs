/*
 * Holds an OKVED and OKPO pair, both set by the constructor and publicly settable afterwards.
 */
namespace GALRIRIX.BLL
{
    public class RosstatAdditionalData
    {
        public string OKVED { get; set; }
        public string OKPO { get; set; }

        public RosstatAdditionalData(string okved, string okpo)
        {
            OKVED = okved;
            OKPO = okpo;
        }
    }
}
