using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;
using System;

namespace Vellara
{
    /// <summary>
    /// Classe record pour manipuler le wrapper.
    /// </summary>
    internal class AuditCommand : ICommand
    {
        private readonly IApplicationWrapper application;

        /// <summary>
        /// Constructeur de la classe.
        /// </summary>
        /// <param name="application">Wrapper sur application AutoCAD.</param>
        public AuditCommand(IApplicationWrapper application)
        {
            this.application = application ?? throw new ArgumentNullException("application");
        }

        /// <summary>
        /// Run the command.
        /// </summary>
        public void Execute()
        {
            Audit audit = new Audit(application);
            if (application.DocumentManager.MdiActiveDocument == null)
                throw new NullMemberException("MdiActiveDocument");
            if (audit.Run(application.DocumentManager.MdiActiveDocument.Database, true))
                Extension.Messenger.Info(DrawingStrings.NoErrorFound);
        }
    }
}
