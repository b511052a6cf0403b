/*
 * Keeps the application's page nodes as public static fields and groups them into sections.
 * Reflection lookups turn a field name, a page URI or a node instance into one of the others. Each
 * lookup searches this class's public fields first and the UIKernel Navigation fields after them.
 * So for a name that exists in both, GetByName returns the local field. The combined field list is
 * built on first use and then kept in a static array.
 */
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GALRIRIX.ZALTARIX.UI
{
    public sealed class Navigation
    {

        public static Node FinAnalizCard = new Node("AMANG.UI", "SFinAnaliz/Card/PFinAnaliz");

        public static Node FactorCard = new Node("AMANG.UI", "SFinAnaliz/Card/PFactor");

        public static Node PFinAnalysisList = new Node("AMANG.UI", "SFinAnaliz/List/PFinAnalysisList");

        public static Node FactorValues = new Node("AMANG.UI", "SFinAnaliz/List/PFactorValues");

        public static Node FinSettings = new Node("AMANG.UI", "SFinAnaliz/Card/PFinSettings");

        /// <summary>
        /// Главная узел для окна финансового анализа.
        /// </summary>
        public static Node Home = new Node(
              "AMANG.UI",
              "SFinAnaliz/List/PFinAnalysisList"
        );

        /// <summary>
        /// Главный узел для окна банкротства
        /// </summary>
        public static Node BankrupsyNode = new Node(
            "AMANG.UI", "SBankrupsy/Section/DealsSection"
        );

        /// <summary>
        /// Home is not in this section, but it points at the same page path as PFinAnalysisList.
        /// </summary>
        public static Section SFinAnalyze = new Section(
            PFinAnalysisList,
            FinAnalizCard,
            FactorValues,
            FactorCard,
            FinSettings,
            BankrupsyNode
        );

        public static Node Deptors = new Node("AMANG.UI", "SParties/Lists/PDeptors");

        /// <summary>
        /// CardUrl is a string field, not a Node. GetByUri and GetByNode skip it because they
        /// filter on the field type. GetByName returns null for it.
        /// </summary>
        public static string CardUrl = "SParties/Card/PPartyCard";

        public static Node DeptorCard = new Node("AMANG.UI", CardUrl);

        public static Section SParties = new Section(

            Deptors,
            DeptorCard
        );



        public static Node Config = new Node("AMANG.UI", "SHome/Config/PConfig");

        
        public static Section SUsers = new Section(
            Config
        );

        /// <summary>
        /// Доступ к полям контекста
        /// нужно получать через свойства.
        /// </summary>
        private static FieldInfo[] _fieldsInfo = null;


        /// <summary>
        /// Доступает к узлу по имени поля класса.
        /// </summary>
        /// <param name="name">имя поля</param>
        /// <returns>Узел</returns>
        public static Node GetByName(string name)
        {
            // The lookup uses the given field name,
            // trying this class before UIKernel.Navigation.
            FieldInfo fi = typeof(Navigation).GetField(name);
            if (fi == null)
            {
                fi = typeof(GALRIRIX.UIKernel.Navigation).GetField(name);
            }
            // A field that exists but does not hold a Node, such as a Section or CardUrl, gives
            // null through the as cast.
            return (fi == null) ? null : fi.GetValue(null) as Node;
        }

        public static Node GetByUri(System.Uri uri)
        {
            if (uri == null) { return null; }
            foreach (FieldInfo fi in GetFieldsInfo())
            {
                // Only Node-typed fields are compared. Leading slashes are trimmed from the node's
                // PageUri text before it is compared with the given URI's text, so a stored
                // "/SParties/Lists/PDeptors" matches a passed "SParties/Lists/PDeptors".
                if (fi.FieldType == typeof(Node) && (fi.GetValue(null) as Node).PageUri.ToString().TrimStart('/') == uri.ToString())
                {
                    return fi.GetValue(null) as Node;
                }
            }
            return null;
        }

        public static string GetByNode(Node node)
        {
            foreach (FieldInfo fi in GetFieldsInfo())
            {
                // GetValue returns object, so == compares by reference. Home and PFinAnalysisList
                // have the same path but are separate instances, so each one returns its own field
                // name.
                if (fi.FieldType.FullName == typeof(Node).FullName && fi.GetValue(null) == node)
                {
                    return fi.Name;
                }
            }
            // When no field holds the node, the result is an empty string, not null.
            return String.Empty;
        }

        private static FieldInfo[] GetFieldsInfo()
        {
            // GetFields returns only public fields, so the private cache field is never in the
            // list.
            if (_fieldsInfo == null)
            {
                List<FieldInfo> lst = new List<FieldInfo>();
                lst.AddRange(typeof(Navigation).GetFields());
                lst.AddRange(typeof(GALRIRIX.UIKernel.Navigation).GetFields());
                _fieldsInfo = lst.ToArray();
            }
            return _fieldsInfo;
        }
    }
}
