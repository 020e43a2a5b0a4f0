/*
 * View model for the ThirdSight panel. Its send command is resolved from the container and bound
 * to the given view; the attributes add property-change notification.
 */
using Autofac;
using DorviVio.Windows.ThirdSight.Commands;
using DorviVio.Windows.Explorer.Interfaces;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System.Windows.Input;

namespace DorviVio.Windows.ThirdSight.ViewModel
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ThirdSightState
    {
        public ICommand SendToThirdSightCommand { get; private set; }

        public ThirdSightState(IView view, ILifetimeScope iocScope)
        {
            SendToThirdSightCommand = iocScope.Resolve<SendToThirdSightCommand>(
                new TypedParameter(typeof(IView), view));
        }
    }
}
