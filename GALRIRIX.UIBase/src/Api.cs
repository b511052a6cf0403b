using System;
using System.Windows;

namespace GALRIRIX.UIBase
{
	/// <summary>
	/// Members are numbered implicitly, so inserting one shifts the value of every later member.
	/// </summary>
	public enum ColumnTypes
	{
		String,
		Currency,
		Currency1K,
		Date,
		DateTime,
		Boolean,
		Number,
		Image,
		// Names the screens use for the members above.
		Default = String,
		Text = String,
		NORMAL = String,
		Numeric = Number,
		Decimal = Number,
		CHECKBOX = Boolean,
		TemplateIcon = Image
	}

	public delegate void WizardReturnEventHandler(object sender, WizardReturnEventArgs e);
	public enum WizardResult { Finished, Canceled };

	/// <summary>
	/// Parameterless callback with no result.
	/// </summary>
	public delegate void Invoker();

	/// <summary>
	/// Explicit values keep each member's number fixed even if members are reordered.
	/// </summary>
	public enum FileDialogTypes
	{
		Win32 = 0,
		WinForms = 1,
		WinAPI = 2,
		// Names the screens use: each opens the standard (Win32) dialog.
		DataFile = Win32,
		Generation = Win32,
		Xml = Win32
	}

	public enum OperationListKind
	{
		All = 0,
		Expenses = 1,
		Incomes = 2
	}

    public enum LinkLabelBehavior
    {
        SystemDefault, AlwaysUnderline, HoverUnderline, NeverUnderline
    }

    /// <summary>
    /// No access modifier, so visible only inside this assembly.
    /// </summary>
    enum LookupAlignment
    {
        Left, Center, Right
    }

	/// <summary>
	/// Stile da applicare alla colonna delle note a piè di pagina
	/// </summary>
	public enum GridCellFooterType
	{
		TextBlock_Right,
		TextBlock_Left
	}
	
	/// <summary>
	/// Possibili posizioni relative delle intestazioni di sezione all'interno di paginazioni che stampano più volte un'area
	/// </summary>
	public enum PageSectionPosition
	{	
		/// <summary>
		/// Prima della prima occorrenza dell'area
		/// </summary>
		BeforeFirst,
		/// <summary>
		/// Dopo la prima occorrenza dell'area
		/// </summary>
		AfterFirst,
		/// <summary>
		/// Prima dell'ultima occorrenza dell'area
		/// </summary>
		BeforeLast,
		/// <summary>
		/// Dopo l'ultima occorrenza dell'area
		/// </summary>
		AfterLast
	}

    public enum MaxLines
    {
        Default, One, Two
    }

    public enum TypePageBlocking
    {
        None, Project
    }

    public interface ILookupState
    {
        LookupParams LookupParams { get; }
    }

    public interface ILookupSelection
    {
        void SelectAll();
        void UnselectAll();
    }

    /// <summary>
    /// State of a view or page (see SBaseState).
    /// </summary>
    public interface IState
    {
    }

    public interface IView
    {
        IState State { get; set; }
    }

    public interface ISCreator
    {
        // New...
        void CreateNewObject();
    }

    public interface IObjectForEdit<T>
    {
        T ObjectForEdit { get; set; }
    }

	/// <summary>
	/// Kept apart from IPaginateNextPage, so a type can expose either paging direction alone.
	/// </summary>
	public interface IPaginatePrevPage
	{
		event RoutedEventHandler PrevPage;
	}

	public interface IPaginateNextPage
	{
		event RoutedEventHandler NextPage;
	}

	/// <summary>
	/// Both paging directions, for wizard data that pages the wizard itself.
	/// </summary>
	public interface IPaginate : IPaginateNextPage, IPaginatePrevPage
	{
	}

    public interface IApplicationError
    {
        string Message { get; }
        string InnerMessage { get; }
        string Detail { get; }
    }
}
