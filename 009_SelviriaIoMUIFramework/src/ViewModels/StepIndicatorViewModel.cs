/*
 * Observable state for a step indicator covers a title, a total step count, the current step, an
 * accent colour and an async command taking an int. Each setter goes through SetProperty, which
 * stores the value and notifies only when the value actually changes. The constructor assigns
 * through these setters, so their checks also apply to new instances.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;

using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels
{
    public class StepIndicatorViewModel : ObservableObject, IStepIndicatorViewModel
    {
        private string title;

        private int actualCount;

        private int actualStep;

        private Color actualColor;

        /// <summary>
        /// The constructor never sets this, so it stays null until a caller assigns it.
        /// </summary>
        private IAsyncRelayCommand<int> changeCommand;

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public int ActualCount
        {
            get => actualCount;
            set
            {
                // Counts below 3 are rejected before anything is stored. For example, 2 throws and
                // leaves the previous count in place.
                if (value < 3)
                {
                    throw new ArgumentOutOfRangeException(nameof(ActualCount));
                }
                SetProperty(ref actualCount, value);
            }
        }

        public int ActualStep
        {
            get => actualStep;
            set => SetProperty(ref actualStep, value);
        }

        public Color ActualColor
        {
            get => actualColor;
            set => SetProperty(ref actualColor, value);
        }

        public IAsyncRelayCommand<int> ChangeCommand
        {
            get => changeCommand;
            set => SetProperty(ref changeCommand, value);
        }

        public StepIndicatorViewModel(string title, int actualCount, int actualStep, Color? actualColor = null)
        {
            this.Title = title;
            // Runs the setter's check, so an actualCount below 3 makes the constructor throw.
            this.ActualCount = actualCount;
            this.ActualStep = actualStep;
            // A null argument falls back to Colors.Primary. The nullable parameter lets the struct
            // colour have an optional default.
            this.ActualColor = actualColor ?? Colors.Primary;
        }
    }
}
