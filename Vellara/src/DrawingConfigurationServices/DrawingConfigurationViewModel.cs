/*
 * View model for the drawing configuration dialog. Each list of choices is built once from every
 * value of its enum and then cached. The value setters raise PropertyChanged only when the value
 * really changes. The two commands get the window as their parameter and close it with
 * DialogResult true or false; DrawingConfigurationManager uses that result to decide whether to
 * apply the choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Vellara.DistributionDimServices;
using Vellara.MarkBlockServices;
using Vellara.RebarGridServices;
using Vellara.Wpf;

namespace Vellara.DrawingConfigurationServices
{
    internal class DrawingConfigurationViewModel : NotifyPropertyChangedBase
    {
        private DistributionDimTextFormatEnum distributionDimTextFormat =
            DistributionDimServices.DistributionDimTextFormatEnum.MarkNbOfRebarsDiameterStep;
        /// <summary>
        /// One flag per mark type mode, where index i stands for the MarkTypeMode whose value is i;
        /// exactly one flag is expected to be true, and mode 0 is set at start.
        /// </summary>
        private readonly bool[] markTypeModeArray = { true, false };
        private IEnumerable<DistributionDimTextFormatsComboBoxDataItem> distributionDimTextFormats;
        private IEnumerable<RebarGridDesignationsComboBoxDataItem> rebarGridDesignations;
        private RebarGridDesignationTypes rebarGridDesignationType;
        /// <summary>
        /// These defaults matter only when no caller assigns a value, and
        /// DrawingConfigurationManager overwrites each of them from user settings.
        /// </summary>
        private Units drawingUnits = Vellara.Units.Centimeters;
        private IEnumerable<UnitsComboBoxDataItem> units;

        public System.Windows.Input.ICommand ConfigureDrawingCommand { get; }

        public DistributionDimTextFormatEnum DistributionDimTextFormat
        {
            get => distributionDimTextFormat;
            set
            {
                if (value == distributionDimTextFormat)
                {
                    return;
                }

                distributionDimTextFormat = value;
                OnPropertyChanged(nameof(DistributionDimTextFormat));
            }
        }

        private System.Globalization.CultureInfo culture;

        public System.Globalization.CultureInfo Culture
        {
            get => culture;
            set
            {
                // object.Equals treats two nulls as equal and otherwise uses CultureInfo.Equals,
                // so a new instance of the same culture raises no notification.
                if (object.Equals(value, culture))
                {
                    return;
                }

                culture = value;
                OnPropertyChanged(nameof(Culture));
            }
        }

        public IEnumerable<System.Globalization.CultureInfo> Cultures => Vellara.Cultures.CultureInfos;

        public IEnumerable<DistributionDimTextFormatsComboBoxDataItem> DistributionDimTextFormats
        {
            get
            {
                if (distributionDimTextFormats != null)
                {
                    return distributionDimTextFormats;
                }

                var list = new List<DistributionDimTextFormatsComboBoxDataItem>();
                // Enum.GetValues returns the values sorted by their underlying value, and that
                // sets the order in which the combo box lists them.
                foreach (DistributionDimTextFormatEnum v in Enum.GetValues(typeof(DistributionDimTextFormatEnum)))
                {
                    list.Add(new DistributionDimTextFormatsComboBoxDataItem(v));
                }

                // The list is cached as read-only, so every binding read gets the same instance
                // and no caller can add entries to it.
                distributionDimTextFormats = new ReadOnlyCollection<DistributionDimTextFormatsComboBoxDataItem>(list);
                return distributionDimTextFormats;
            }
        }

        public MarkTypeMode MarkTypeMode
        {
            get
            {
                // Returns the index of the first set flag, so {false, true} gives mode 1. When no
                // flag is set, after a value outside 0 to 1 was assigned, it throws
                // InvalidOperationException.
                for (int i = 0; i < markTypeModeArray.Length; ++i)
                {
                    if (markTypeModeArray[i])
                    {
                        return (MarkTypeMode) (short) i;
                    }
                }
                throw new InvalidOperationException();
            }
            set
            {
                // Makes the array one-hot: value 1 gives {false, true}, and any value other than 0
                // or 1 clears both flags.
                for (int i = 0; i < markTypeModeArray.Length; ++i)
                {
                    markTypeModeArray[i] = i == (int)value;
                }
            }
        }

        public IEnumerable<bool> MarkTypeModeArray => markTypeModeArray;

        public IEnumerable<RebarGridDesignationsComboBoxDataItem> RebarGridDesignations
        {
            get
            {
                if (rebarGridDesignations != null)
                {
                    return rebarGridDesignations;
                }

                var list = new List<RebarGridDesignationsComboBoxDataItem>();
                // An item is built for every enum value, so each value needs a case in
                // RebarGridDesignationsComboBoxDataItem.DisplayValue or reading that item's text
                // throws.
                foreach (RebarGridDesignationTypes v in Enum.GetValues(typeof(RebarGridDesignationTypes)))
                {
                    list.Add(new RebarGridDesignationsComboBoxDataItem(v));
                }

                rebarGridDesignations = new ReadOnlyCollection<RebarGridDesignationsComboBoxDataItem>(list);
                return rebarGridDesignations;
            }
        }

        public RebarGridDesignationTypes RebarGridDesignationType
        {
            get => rebarGridDesignationType;
            set
            {
                if (value == rebarGridDesignationType)
                {
                    return;
                }

                rebarGridDesignationType = value;
                OnPropertyChanged(nameof(RebarGridDesignationType));
            }
        }

        public Units DrawingUnits
        {
            get => drawingUnits;
            set
            {
                if (value == drawingUnits)
                {
                    return;
                }

                drawingUnits = value;
                OnPropertyChanged(nameof(DrawingUnits));
            }
        }

        public IEnumerable<UnitsComboBoxDataItem> Units
        {
            get
            {
                if (units != null)
                {
                    return units;
                }

                var list = new List<UnitsComboBoxDataItem>();
                // Same rule as above: every Units value needs a case in
                // UnitsComboBoxDataItem.DisplayValue.
                foreach (Units v in Enum.GetValues(typeof(Units)))
                {
                    list.Add(new UnitsComboBoxDataItem(v));
                }

                units = new ReadOnlyCollection<UnitsComboBoxDataItem>(list);
                return units;
            }
        }

        public System.Windows.Input.ICommand CancelCommand { get; }

        public DrawingConfigurationViewModel()
        {
            ConfigureDrawingCommand = new RelayCommand(ConfigureDrawingCommandExecute);
            CancelCommand = new RelayCommand(CancelCommandExecute);
        }

        private static void CancelCommandExecute(object obj)
        {
            // With no command parameter there is no window to close, so the command does nothing.
            if (obj == null)
            {
                return;
            }

            // The user has to confirm, because cancelling leaves the drawing unconfigured and
            // makes DrawingConfigurationManager throw CommandCanceledException.
            if (MessageBox.Show(
                    "Si vous annulez la configuration, vous ne pourrez pas utiliser Vellara sur ce dessin. Etes vous sur de vouloir annuler ?",
                    "Annulation configuration",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                CloseWindow(obj, false);
            }
        }

        private void ConfigureDrawingCommandExecute(object obj)
        {
            // Closes with true and asks for no confirmation; the chosen values are read from this
            // view model afterwards.
            CloseWindow(obj, true);
        }

        private static void CloseWindow(object obj, bool dialogResult)
        {
            if (obj != null)
            {
                // The parameter must be a Window or this cast throws, and WPF also throws when
                // DialogResult is set on a window that was not shown as a dialog.
                var window = (Window) obj;
                window.DialogResult = dialogResult;
                window.Close();
            }
        }
    }
}
