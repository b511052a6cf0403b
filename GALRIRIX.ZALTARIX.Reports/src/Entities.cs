/*
 * Builds the report element tree for a financial-analysis document: the debtor organization with
 * its contact fields, accounting codes and two addresses, plus the document's header details. Each
 * class derives from ReportLib.Element and fills its Attribute fields inside _Eval, passing every
 * value through Mapper so that null strings become empty. EDeptor and EDocumentInfo take their
 * data from a CtxFinAnalysis context and do nothing for any other context. EParty and its
 * subclasses then read the stored party, and EParty appends ECodes, ERegAddress and EPostAddress
 * children built over that same party.
 */
using System;
using System.Web;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.ReportLib;

namespace GALRIRIX.ZALTARIX.Reports
{
	[GALRIRIX.ReportLib.OfficeAddin.Action("Контрагент", "Party")]
	public class EParty : GALRIRIX.ReportLib.Element
	{
		/// <summary>
		/// Stores the party as given; it may be null, in which case _Eval fills nothing and appends
		/// no children.
		/// </summary>
		internal EParty(BLL.CParty party, string name, string desc)
			: base(name, ElementKind.Logical, desc)
		{
			_party = party;
		}

		/// <summary>
		/// Reads each contact value from the unwrapped party rather than the stored reference, then
		/// appends three children over that same unwrapped party in a fixed order: codes, then
		/// registered address, then postal address.
		/// </summary>
		protected override void _Eval(object context)
		{
			if (_party != null)
			{
				BLL.CParty party = _party.UnProxy as BLL.CParty;
				Mapper.Eval(this._phone, party.Phone);
				Mapper.Eval(this._fax, party.Fax);
				Mapper.Eval(this._cellphone, party.CelPhone);
				Mapper.Eval(this._email, party.Email);
				AppendChild(new ECodes(party));
				AppendChild(new ERegAddress(party.RegAddress));
				AppendChild(new EPostAddress(party.PostAddress));
			}
		}

		/// <summary>
		/// EDeptor overwrites this from the context each time it is evaluated with a
		/// CtxFinAnalysis; the other classes keep the constructor value.
		/// </summary>
		protected BLL.CParty _party;
		protected ECodes _codes;

		/// <summary>
		/// Never assigned; the field exists only to carry the Separator action declared for the
		/// add-in.
		/// </summary>
		[GALRIRIX.ReportLib.OfficeAddin.Action("sep1", "sep1", GALRIRIX.ReportLib.OfficeAddin.ActionTypes.Separator)]
		protected object _sep1;

		protected ERegAddress _regAddress;
		protected EPostAddress _postAddress;

		[GALRIRIX.ReportLib.OfficeAddin.Action("Sep2", "Sep2", GALRIRIX.ReportLib.OfficeAddin.ActionTypes.Separator)]
		protected object _sep2;

		/// <summary>
		/// Each Attribute field pairs an ElementAttribute, whose first argument is a name such as
		/// "Phone" and whose second is a run of underscores, with an add-in action label; _Eval
		/// fills it through Mapper.Eval.
		/// </summary>
		[ElementAttribute("Phone", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Телефон")]
		public GALRIRIX.ReportLib.Attribute _phone;

		[ElementAttribute("Fax", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Факс")]
		public GALRIRIX.ReportLib.Attribute _fax;

		[ElementAttribute("CelPhone", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Сотовый")]
		public GALRIRIX.ReportLib.Attribute _cellphone;

		[ElementAttribute("Email", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Электропочта")]
		public GALRIRIX.ReportLib.Attribute _email;

		protected static ILog _log = LogManager.GetLogger(typeof(EParty));
	}

	[GALRIRIX.ReportLib.OfficeAddin.Action("Организация", "Organization")]
	public class EOrganization : EParty
	{
		[ElementAttribute("ShortName", "________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Наименование")]
		public GALRIRIX.ReportLib.Attribute _name;

		[ElementAttribute("FullName", "________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Полное наименование")]
		public GALRIRIX.ReportLib.Attribute _fullname;

		[GALRIRIX.ReportLib.OfficeAddin.Action("seporg", "seporg", GALRIRIX.ReportLib.OfficeAddin.ActionTypes.Separator)]
		protected object _seporg;

		internal EOrganization(BLL.CParty party, string name, string desc): base(party, name, desc)
		{
		}

		/// <summary>
		/// Runs the EParty evaluation first, which maps the contact fields and appends the codes
		/// and address children, and only then maps party.Name onto the ShortName attribute.
		/// </summary>
		protected override void _Eval(object context)
		{
			base._Eval(context);
			if (_party != null)
			{
				BLL.CParty party = _party.UnProxy as BLL.CParty;
				Mapper.Eval(this._name, party.Name);
			}
		}
	}

	[GALRIRIX.ReportLib.OfficeAddin.Action("Предприятие", "Deptor")]
	public class EDeptor : EOrganization
	{
		/// <summary>
		/// Passed to the base constructor as the element name.
		/// </summary>
		public static string REG_NAME = "Deptor";

		[ElementAttribute("Okpo", "________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("ОКПО")]
		public GALRIRIX.ReportLib.Attribute _okpo;

		[ElementAttribute("Okved", "________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("ОКВЭД")]
		public GALRIRIX.ReportLib.Attribute _okved;

		[ElementAttribute("Ogrn", "________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("ОГРН")]
		public GALRIRIX.ReportLib.Attribute _ogrn;

		[ElementAttribute("Inn", "________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("ИНН")]
		public GALRIRIX.ReportLib.Attribute _inn;

		[ElementAttribute("Category", "________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Категория Должника")]
		public GALRIRIX.ReportLib.Attribute _category;

		[ElementAttribute("Activity", "________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Виды деятельности")]
		public GALRIRIX.ReportLib.Attribute _activity;

		[GALRIRIX.ReportLib.OfficeAddin.Action("sepdep1", "sepdep1", GALRIRIX.ReportLib.OfficeAddin.ActionTypes.Separator)]
		protected object _dep1;

		/// <summary>
		/// Starts with no party because the debtor is only known from the context; _Eval assigns it
		/// before the inherited evaluation runs.
		/// </summary>
		public EDeptor() : base(null, REG_NAME, "Предприятие")
		{ }

		protected override void _Eval(object context)
		{
			// Any context other than CtxFinAnalysis leaves every attribute untouched and appends
			// no children.
			if (context is CtxFinAnalysis)
			{
				CtxFinAnalysis ctx = context as CtxFinAnalysis;
				// Must be set before base._Eval, because EParty._Eval and EOrganization._Eval read
				// _party; if Deptor is null those base steps skip their work and the code
				// attributes below also stay unfilled.
				_party = ctx.Deptor;
				base._Eval(context);
				if (ctx.Deptor != null)
				{
					// The OKPO attribute is filled from the ZKPO property of the unwrapped debtor.
					BLL.CParty deptor = ctx.Deptor.UnProxy as BLL.CParty;
					Mapper.Eval(this._okpo, deptor.ZKPO);
					Mapper.Eval(this._okved, deptor.Okved);
					Mapper.Eval(this._ogrn, deptor.OGRN);
					Mapper.Eval(this._inn, deptor.INN);
				}
			}
		}

	}

	[GALRIRIX.ReportLib.OfficeAddin.Action("Документ", "Document")]
	public class EDocumentInfo : GALRIRIX.ReportLib.Element
	{
		public static string REG_NAME = "Document";

		[ElementAttribute("Number", "____")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Регистрационный номер")]
		public GALRIRIX.ReportLib.Attribute _number;

		[ElementAttribute("Date", "«__» _____ 20__")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Дата проведения собрания")]
		public GALRIRIX.ReportLib.Attribute _date;

		[ElementAttribute("Place", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Место проведения собрания")]
		internal GALRIRIX.ReportLib.Attribute _place;

		[ElementAttribute("AU", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Арбитражный управляющий")]
		internal GALRIRIX.ReportLib.Attribute _au;

		[ElementAttribute("SRO", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("СРО")]
		internal GALRIRIX.ReportLib.Attribute _sro;

		[ElementAttribute("SROPlace", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Адрес СРО")]
		internal GALRIRIX.ReportLib.Attribute _sroPlace;

		[ElementAttribute("SUD", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Суд")]
		internal GALRIRIX.ReportLib.Attribute _sud;

		public EDocumentInfo() : base(REG_NAME, ElementKind.Logical, "Обязательные реквизиты документа")
		{ }

		/// <summary>
		/// Reads the header details straight from the CtxFinAnalysis context; for any other context
		/// type no attribute is filled.
		/// </summary>
		protected override void _Eval(object context)
		{
			if (context is CtxFinAnalysis)
			{
				CtxFinAnalysis ctx = context as CtxFinAnalysis;
				Mapper.Eval(this._number, ctx.DocNumber);
				Mapper.Eval(this._place, ctx.DocPlace);
				// Goes through EvalDateLong, so a null DocDate is formatted as DateTime.MinValue
				// rather than skipped.
				Mapper.EvalDateLong(this._date, ctx.DocDate);
				Mapper.Eval(this._au, ctx.DocAU);
				Mapper.Eval(this._sro, ctx.DocSRO);
				Mapper.Eval(this._sroPlace, ctx.DocSROPlace);
			}
		}
	}

	[GALRIRIX.ReportLib.OfficeAddin.Action("Учетные коды", "Code")]
	public class ECodes : GALRIRIX.ReportLib.Element
	{
		/// <summary>
		/// Unlike the other elements, these attributes are declared with an empty second
		/// ElementAttribute argument.
		/// </summary>
		[ElementAttribute("INN", "")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("ИНН")]
		public GALRIRIX.ReportLib.Attribute _inn;

		[ElementAttribute("ZKPO", "")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("ЕГРПОУ")]
		public GALRIRIX.ReportLib.Attribute _zkpo;

		[ElementAttribute("NumberNDS", "")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Номер свидетельства НДС")]
		public GALRIRIX.ReportLib.Attribute _numberNDS;

		/// <summary>
		/// Created by EParty._Eval with the already unwrapped party; the element name is always
		/// "Code".
		/// </summary>
		internal ECodes(BLL.CParty party)
			: base("Code", ElementKind.Logical, "Учетные коды")
		{
			_party = party;
		}

		protected override void _Eval(object context)
		{
			if (_party != null)
			{
				// INN is read from the stored reference directly, while ZKPO below comes from its
				// UnProxy result; when EParty creates this element, the stored reference is
				// already the unwrapped party.
				Mapper.Eval(this._inn, _party.INN);
				BLL.CParty party = _party.UnProxy as BLL.CParty;
				Mapper.Eval(this._zkpo, party.ZKPO);
			}
		}

		protected BLL.CParty _party;
	}


	[GALRIRIX.ReportLib.OfficeAddin.Action("Адрес", "Address")]
	public class EAddress : GALRIRIX.ReportLib.Element
	{
		/// <summary>
		/// Stores the address, which may be null; the subclasses supply the fixed name and
		/// description.
		/// </summary>
		internal EAddress(CAddress address, string name, string desc)
			: base(name, ElementKind.Logical, desc)
		{
			_address = address;
		}

		/// <summary>
		/// Maps each address part separately and also the whole text from CAddress.Format; a null
		/// address leaves every attribute unfilled.
		/// </summary>
		protected override void _Eval(object context)
		{
			if (_address != null)
			{
				Mapper.Eval(this._zip, _address.ZipCode);
				Mapper.Eval(this._region, _address.Region);
				Mapper.Eval(this._district, _address.District);
				Mapper.Eval(this._city, _address.City);
				Mapper.Eval(this._line, _address.AddressLine);
				Mapper.Eval(this._full, _address.Format());
			}
		}

		protected CAddress _address;

		[ElementAttribute("ZipCode", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Индекс")]
		public GALRIRIX.ReportLib.Attribute _zip;

		[ElementAttribute("Region", "____________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Область")]
		public GALRIRIX.ReportLib.Attribute _region;

		[ElementAttribute("District", "____________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Район")]
		public GALRIRIX.ReportLib.Attribute _district;

		[ElementAttribute("City", "________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Город")]
		public GALRIRIX.ReportLib.Attribute _city;

		[ElementAttribute("AddressLine", "________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Улица")]
		public GALRIRIX.ReportLib.Attribute _line;

		[ElementAttribute("Full", "________________________")]
		[GALRIRIX.ReportLib.OfficeAddin.Action("Полный")]
		public GALRIRIX.ReportLib.Attribute _full;
	}

	[GALRIRIX.ReportLib.OfficeAddin.Action("Почтовый адрес", "PostAddress")]
	public class EPostAddress: EAddress
	{
		/// <summary>
		/// EParty passes party.PostAddress here; the element name is always "PostAddress".
		/// </summary>
		internal EPostAddress(CAddress address): base(address, "PostAddress", "Почтовый адрес")
		{ }
	}

	[GALRIRIX.ReportLib.OfficeAddin.Action("Юридический адрес", "RegAddress")]
	public class ERegAddress: EAddress
	{
		/// <summary>
		/// EParty passes party.RegAddress here; the element name is always "RegAddress".
		/// </summary>
		internal ERegAddress(CAddress address): base(address, "RegAddress", "Юридический адрес")
		{ }
	}
}
