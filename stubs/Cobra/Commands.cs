// Stand-in for the host program's commands and ribbon (Cobra CRM SDK: CobraCommand, RibbonTab, IExternalModule,
// host command lookup); not the real library: plain objects the host reads and runs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Cobra.Common.Commands.Classes;
using Cobra.Common.Commands.Extern.Classes;
using Cobra.Common.Commands.Interfaces;

namespace Cobra.Common.Commands.Interfaces
{
    public interface ICobraCommand
    {
        string CommandName { get; }
        bool Visible { get; }
        void Execute();
    }

    public interface ICobraCommandButton : ICobraCommand
    {
        string Caption { get; }
    }

    /// <summary>
    /// A host command an add-on offers (exported through MEF); the host reads its static CommandCaption and
    /// IsConfigurationSupported by name.
    /// </summary>
    public interface IExternalCommand
    {
        Core.ReturnValue Execute(Classes.CobraCommandContext context, List<InputMask.Classes.CobraCommandSetting> settings);
        List<InputMask.Classes.CobraCommandSetting> ShowConfiguration(List<InputMask.Classes.CobraCommandSetting> settings, System.Windows.Forms.IWin32Window callerWindow, Classes.CobraCommandContext context);
        bool ValidateConfiguration(List<InputMask.Classes.CobraCommandSetting> settings);
    }

    public interface ICommandViewModel
    {
        /// <summary>The host command of that name, or null.</summary>
        ICobraCommand FindCommand(string commandName);
    }
}

namespace Cobra.Common.Commands.Classes
{
    /// <summary>A command of the host itself.</summary>
    internal class HostCommand : ICobraCommandButton
    {
        private readonly Action execute;

        public HostCommand(string name, string caption, bool visible, Action execute)
        {
            CommandName = name;
            Caption = caption;
            Visible = visible;
            this.execute = execute;
        }

        public string CommandName { get; }
        public string Caption { get; }
        public bool Visible { get; }

        public void Execute() => execute?.Invoke();
    }

    public class CobraCommandContext
    {
    }
}

namespace Cobra.Common.Commands.Static
{
    public static class StatusCommandContext
    {
        public static string CloseApplicationCommand => nameof(CloseApplicationCommand);
    }
}

namespace Cobra.Common.Commands.Core
{
    public enum ReturnValue
    {
        Success,
        Failed
    }
}

namespace Cobra.Common.Commands.InputMask.Classes
{
    public class CobraCommandSetting
    {
    }
}

namespace Cobra.Common.Commands.Extern.Interfaces
{
    /// <summary>An add-on the host loads through MEF; it shows its ribbon tabs.</summary>
    public interface IExternalModule
    {
        List<RibbonTab> Tabs { get; set; }
        string Name { get; set; }
    }
}

namespace Cobra.Common.Commands.Extern.Classes
{
    public class RibbonTab
    {
        public RibbonTab(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; }
        public List<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup
    {
        public RibbonGroup(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; }
        public List<CobraCommand> Commands { get; } = new List<CobraCommand>();
    }

    /// <summary>A ribbon button of an add-on: the host runs its action and asks its handler for the enabled state.</summary>
    public class CobraCommand
    {
        public class EvroTraangedEvent : EventArgs
        {
        }

        private readonly Action action;
        private readonly EventHandler<EvroTraangedEvent> stateChanged;

        public CobraCommand(string caption, Action action, Image largeImage, Image smallImage, EventHandler<EvroTraangedEvent> stateChanged)
        {
            Caption = caption;
            this.action = action;
            this.stateChanged = stateChanged;
        }

        public string Caption { get; }
        public string Tooltip { get; set; }
        public bool Enabled { get; set; }

        /// <summary>Lets the add-on set Enabled, as the host does before showing the button.</summary>
        public void UpdateState() => stateChanged?.Invoke(this, new EvroTraangedEvent());

        public void Execute() => action();
    }
}

namespace Cobra.Common
{
    internal partial class HostStore : ICommandViewModel
    {
        public ICobraCommand FindCommand(string commandName) => Commands.FirstOrDefault(c => c.CommandName == commandName);
    }
}
