using System;
using System.Linq;
using System.Windows.Forms;

namespace Vellara.Tests
{
	/// <summary>Answers the modal windows that a job opens, from a WinForms timer that ticks inside their modal loop.</summary>
	internal static class Modal
	{
		/// <summary>
		/// Runs <paramref name="action"/> while the last open window of type <typeparamref name="T"/> is handed to
		/// <paramref name="answer"/> at each tick, until it returns true.
		/// </summary>
		public static void Answering<T>(Func<T, bool> answer, Action action) where T : Form
		{
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (s, e) =>
				{
					var form = Application.OpenForms.OfType<T>().LastOrDefault();
					if (form != null && answer(form))
						timer.Stop();
				};
				timer.Start();
				action();
			}
		}
	}
}
