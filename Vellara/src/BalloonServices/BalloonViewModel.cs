/*
 * Holds the balloon dialog's choices as one BalloonOptions value, with all three flags on at
 * start. Each bool property reads one flag with HasFlag, sets it with OR or clears it with
 * AND-NOT, and raises a change for itself. The row height properties raise a change only when the
 * new value differs.
 */
namespace Vellara.BalloonServices
{
	using System.Windows;
	using Vellara.Properties;

	public class BalloonViewModel : NotifyPropertyChangedBase
	{
		/// <summary>
		/// BalloonCommand copies this value into the saved balloon after the dialog closes with OK.
		/// </summary>
		public BalloonOptions BalloonOptions { get; private set; } =
			BalloonOptions.Diameter | BalloonOptions.NumberOfBars | BalloonOptions.HorizontalDistribution;

		private GridLength numberOfBarsRowHeight = GridLength.Auto;

		public GridLength NumberOfBarsRowHeight
		{
			get => this.numberOfBarsRowHeight;
			set
			{
				if (value.Equals(this.numberOfBarsRowHeight)) { return; }
				this.numberOfBarsRowHeight = value;
				OnPropertyChanged(nameof(NumberOfBarsRowHeight));
			}
		}

		private GridLength horizontalDistributionRowHeight = GridLength.Auto;

		public GridLength HorizontalDistributionRowHeight
		{
			get => this.horizontalDistributionRowHeight;
			set
			{
				if (value.Equals(this.horizontalDistributionRowHeight)) { return; }
				this.horizontalDistributionRowHeight = value;
				OnPropertyChanged(nameof(HorizontalDistributionRowHeight));
			}
		}

		public bool Diameter
		{
			get => this.BalloonOptions.HasFlag(BalloonOptions.Diameter);
			set
			{
				if (value) { this.BalloonOptions |= BalloonOptions.Diameter; }
				else { this.BalloonOptions &= ~BalloonOptions.Diameter; }
				OnPropertyChanged(nameof(Diameter));
			}
		}

		public bool NumberOfBars
		{
			get => this.BalloonOptions.HasFlag(BalloonOptions.NumberOfBars);
			set
			{
				if (value) { this.BalloonOptions |= BalloonOptions.NumberOfBars; }
				else { this.BalloonOptions &= ~BalloonOptions.NumberOfBars; }
				OnPropertyChanged(nameof(NumberOfBars));
			}
		}

		public bool HorizontalDistribution
		{
			get => this.BalloonOptions.HasFlag(BalloonOptions.HorizontalDistribution);
			set
			{
				if (value) { this.BalloonOptions |= BalloonOptions.HorizontalDistribution; }
				else { this.BalloonOptions &= ~BalloonOptions.HorizontalDistribution; }
				OnPropertyChanged(nameof(HorizontalDistribution));
			}
		}
	}
}
