// Stand-in for GalaSoft.MvvmLight.Command.RelayCommand and RelayCommand<T> (MvvmLight is not served):
// each hands its work on to CommunityToolkit.Mvvm's RelayCommand.
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand : ICommand
    {
        private readonly CommunityToolkit.Mvvm.Input.RelayCommand _command;

        public RelayCommand(Action execute)
        {
            _command = new CommunityToolkit.Mvvm.Input.RelayCommand(execute);
        }

        public event EventHandler CanExecuteChanged
        {
            add { _command.CanExecuteChanged += value; }
            remove { _command.CanExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter) => _command.CanExecute(parameter);

        public void Execute(object parameter) => _command.Execute(parameter);
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly CommunityToolkit.Mvvm.Input.RelayCommand<T> _command;

        public RelayCommand(Action<T> execute)
        {
            _command = new CommunityToolkit.Mvvm.Input.RelayCommand<T>(execute);
        }

        public event EventHandler CanExecuteChanged
        {
            add { _command.CanExecuteChanged += value; }
            remove { _command.CanExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter) => _command.CanExecute(parameter);

        public void Execute(object parameter) => _command.Execute(parameter);

        public void Execute(T parameter) => _command.Execute(parameter);
    }
}
