// Stand-in for the host application's shell commands: relay commands, the choice command and its parameter, the composition host and the edit site a command runs in.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using NationalInstruments.Composition;
using NationalInstruments.Core;

namespace NationalInstruments.Composition
{
    public interface ICompositionHost
    {
    }
}

namespace NationalInstruments
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}

namespace NationalInstruments.Shell
{
    public interface ICommandParameter
    {
    }

    public interface ICommandEx : ICommand
    {
    }

    /// <summary>
    /// This stub's edit site is an empty class with no members, so code given one can read nothing
    /// from it, unlike the shell's real edit site.
    /// </summary>
    public class DocumentEditSite
    {
    }

    public class RelayCommandEx : ICommandEx
    {
        private readonly Action<ICommandParameter, ICompositionHost, DocumentEditSite> _execute;

        public RelayCommandEx(Action<ICommandParameter, ICompositionHost, DocumentEditSite> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public string UIType { get; set; }

        public string UniqueId { get; set; }

        public string LabelTitle { get; set; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // This stub always hands the delegate null for the composition host and the edit site,
            // unlike the shell's command, which supplies the ones the command runs in. A delegate
            // that dereferences either one fails here.
            _execute((ICommandParameter)parameter, null, null);
        }
    }

    public class ShellRelayCommand : RelayCommandEx
    {
        public ShellRelayCommand(Action<ICommandParameter, ICompositionHost, DocumentEditSite> execute)
            : base(execute)
        {
        }
    }

    public class ChoiceCommandParameterChoice
    {
        public ChoiceCommandParameterChoice(object value, PlatformImage image, string label)
        {
            Value = value;
            Image = image;
            Label = label;
        }

        public object Value { get; }

        public PlatformImage Image { get; }

        public string Label { get; }
    }

    public class ChoiceCommandParameter : ICommandParameter
    {
        public object Chosen { get; set; }

        public IEnumerable<ChoiceCommandParameterChoice> Choices { get; set; }
    }
}
