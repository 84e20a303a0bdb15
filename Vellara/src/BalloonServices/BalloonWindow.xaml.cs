/*
 * Balloon options dialog that creates its own view model. OK sets DialogResult true, which closes
 * the window, and ShowModal returns that result through the shared modal helper.
 */
namespace Vellara.BalloonServices
{
	using System.Windows;
	using Vellara.Exceptions;
	using Vellara.Wpf;

	public partial class BalloonWindow : Window, IBalloonWindow
	{
		/// <summary>
		/// Throws if the data context has been cleared.
		/// </summary>
		public BalloonViewModel ViewModel => (BalloonViewModel)this.DataContext ?? throw new NullMemberException(nameof(this.DataContext));

		public BalloonWindow()
		{
			this.InitializeComponent();
			this.DataContext = new BalloonViewModel();
		}

		private void OkButton_OnClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		public bool ShowModal()
		{
			return this.ShowModalWithUnhandledExceptionHandling();
		}
	}
}
