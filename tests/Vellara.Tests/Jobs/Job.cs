using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Vellara.MigrationServices;
using Vellara.Wrappers.AutoCAD;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Vellara.Tests.Jobs
{
	/// <summary>
	/// A job run as the add-in runs it in AutoCAD, starting right behind the licence check: a new drawing of the
	/// stand-in made current and configured (Vellara's regapp and drawing variables, as the configuration window
	/// leaves them), the add-in's document handlers installed as Extension.Initialize installs them, and each command
	/// run as Cmds.ExecuteCommand runs it once CopyLock.CheckAuthorizationCode has passed (but for the configuration check), its prompts answered by
	/// scripted lines. What the editor writes is kept in <see cref="Output"/>.
	/// </summary>
	internal sealed class Job : IDisposable
	{
		private readonly StringWriter output = new StringWriter();
		private readonly TextWriter previousOutput = Console.Out;

		public Job(Units units = Units.Centimeters)
		{
			Document = Application.DocumentManager.Add(null);
			Application.DocumentManager.MdiActiveDocument = Document;
			using (Document.LockDocument())
			using (var transaction = Database.TransactionManager.StartTransaction())
			{
				Extension.XData.RegisterXDataApp();
				new DrawingSystemVars(Database, "FERR", Extension.AddInProperties.Name).SetUnits(units);
				transaction.Commit();
			}
			new Extension().Initialize(ApplicationWrapper.Instance);
			Console.SetOut(output);
		}

		public Document Document { get; }

		public Database Database => Document.Database;

		public string Output => output.ToString();

		/// <summary>
		/// Runs <paramref name="command"/> as Cmds.ExecuteCommand does behind the licence check, with
		/// <paramref name="answers"/> queued for its prompts (one line each). Exceptions come out as they are.
		/// </summary>
		public void Run(ICommand command, params string[] answers)
		{
			ScriptInput.Current = new ScriptInput();
			foreach (var answer in answers)
				ScriptInput.Current.Enqueue(answer + "\n");
			using (Document.LockDocument())
			{
				if (MigrationManager.CheckIfDrawingNeedMigration(new DocumentWrapper(Document)))
					throw new InvalidOperationException("The drawing asks for a migration.");
				// DrawingConfigurationManager.ConfigureDrawingIfNeeded comes next in Cmds; it names the configuration
				// window (WPF, absent under Mono) and has nothing to do on a configured drawing, so it is not called.
				Raise("RaiseCommandWillStart", command);
				command.Execute();
			}
			Raise("RaiseCommandEnded", command);
		}

		/// <summary>The objects of type <typeparamref name="T"/> in the drawing's model space.</summary>
		public List<T> All<T>(Transaction transaction) where T : DBObject
		{
			var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(Database), OpenMode.ForRead);
			return modelSpace.Cast<ObjectId>().Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
		}

		/// <summary>The command's events, raised around it as the host's command runner raises them.</summary>
		private void Raise(string method, ICommand command)
		{
			typeof(Document).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(Document, new object[] { command.GetType().Name });
		}

		public void Dispose()
		{
			Console.SetOut(previousOutput);
			ScriptInput.Current = new ScriptInput();
		}
	}
}
