using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// An action shown on a page, in a menu or in a context menu: a caption, the command it runs
    /// and where it runs it (CommandTarget, CommandParameter). ImageKey is the resource key of its
    /// image (see UIKernel.BAImages).
    /// </summary>
    public class UIAction : INotifyPropertyChanged
    {
        private bool _isEnabled = true;

        public UIAction(string name, BaseCommand command)
        {
            Name = name;
            Command = command;
        }

        public UIAction(string name, BaseCommand command, string imageKey)
            : this(name, command)
        {
            ImageKey = imageKey;
        }

        public UIAction(string name, BaseCommand command, string imageKey, string toolTip)
            : this(name, command, imageKey)
        {
            ToolTip = toolTip;
        }

        /// <summary>
        /// isDefault marks the action run by default on the list, e.g. "Properties" on Enter.
        /// </summary>
        public UIAction(string name, BaseCommand command, string imageKey, bool isDefault)
            : this(name, command, imageKey)
        {
            IsDefault = isDefault;
        }

        public string Name { get; set; }

        public BaseCommand Command { get; private set; }

        public string ImageKey { get; protected set; }

        public string ToolTip { get; set; }

        public bool IsDefault { get; private set; }

        public IInputElement CommandTarget { get; set; }

        public object CommandParameter { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// False when the command is hidden (BaseCommand.IsVisible); an action without a command is
        /// visible.
        /// </summary>
        public bool CommandIsVisible
        {
            get { return Command == null || Command.IsVisible; }
        }

        /// <summary>
        /// Adds the binding of this action's command, so the host that holds the bindings can run it.
        /// </summary>
        public virtual void GatherBindings(IList<CommandBinding> bindings)
        {
            if (Command != null)
            {
                bindings.Add(Command.Binding);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Separator between groups of actions.
    /// </summary>
    public class EmptyAction : UIAction
    {
        public EmptyAction()
            : base(string.Empty, null)
        {
        }
    }

    /// <summary>
    /// An action that opens a list of sub-actions.
    /// </summary>
    public class GroupAction : UIAction
    {
        public GroupAction(string name, IList<UIAction> subActions)
            : base(name, null)
        {
            SubActions = subActions;
        }

        public IList<UIAction> SubActions { get; private set; }

        public override void GatherBindings(IList<CommandBinding> bindings)
        {
            base.GatherBindings(bindings);
            foreach (UIAction action in SubActions)
            {
                action.GatherBindings(bindings);
            }
        }
    }

    public class GroupActionWithImportIcon : GroupAction
    {
        public GroupActionWithImportIcon(string name, IList<UIAction> subActions)
            : base(name, subActions)
        {
            ImageKey = "ImgImport";
        }
    }

    public class UIAddAction : UIAction
    {
        public UIAddAction(string name, BaseCommand command)
            : base(name, command, "ImgAdd")
        {
        }

        public UIAddAction(string name, BaseCommand command, string toolTip)
            : base(name, command, "ImgAdd", toolTip)
        {
        }
    }

    public class UIPrintAction : UIAction
    {
        public UIPrintAction(string name, BaseCommand command)
            : base(name, command, "ImgPrint")
        {
        }
    }

    /// <summary>
    /// Opens a report of the financial analysis.
    /// </summary>
    public class UIPrintFAAction : UIAction
    {
        public UIPrintFAAction(string name, BaseCommand command)
            : base(name, command, "ImgPrint")
        {
        }
    }

    /// <summary>
    /// Goes to a section; the section commands read it from the pressed control's Tag.
    /// </summary>
    public class SectionAction : UIAction
    {
        public SectionAction(string name, BaseCommand command, Section section)
            : base(name, command)
        {
            Section = section;
        }

        public Section Section { get; private set; }
    }
}
