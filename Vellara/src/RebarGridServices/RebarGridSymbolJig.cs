using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Linq;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.RebarGridServices
{
	/// <summary>
	/// Description of RebarGridSymbolJig.
	/// </summary>
	class RebarGridSymbolJig : DrawJig
	{
		// Le centre de la marque de treillis superposé au dessin
		private Point3d centralSymbolCenter;
		// Le rayon de la marque de treillis
		private readonly double centralSymbolRadius;
		// Le rayon de la marque positionnant le treillis
		private readonly double markRadius;
		// Collection de 4 de marques positionnant le treillis dessiné.
		private readonly Point3dCollection pts;
		// Information sur le treillis superposé.
		private readonly RebarGridGroup rebarGrid;
		// Echelle du treillis
		private readonly double scale;
		
		public RebarGridSymbolJig(RebarGridGroup rebarGrid,
		                          Point3dCollection pc, double scale)
		{
			this.rebarGrid = rebarGrid;
			pts = pc;
			// Rayon de la marque de treillis
			centralSymbolRadius = 10 * scale;
			centralSymbolCenter = pc[0];
			// Rayon du cercle d'indication des fers longitudinaux / transversaux.
			markRadius = 5 * scale;
			this.scale = scale;
		}
		
		public Point3d CentralSymbolCenter
		{
			get{return centralSymbolCenter;}
			set{centralSymbolCenter = value;}
		}
		
		public IEnumerable<IEntityWrapper> GenerateEntities(Vector3d vector)
		{
			List<IEntityWrapper> entitiesToDraw =
				new List<IEntityWrapper>();
			// Point d'insertion de la marque de treillis.
			Point3d tempCentralSymbolCenter = centralSymbolCenter.Add(vector);
			var applicationWrapper = new ApplicationWrapper();
			IDatabaseWrapper db = applicationWrapper.DocumentManager.MdiActiveDocument.Database;
			ICircleWrapper cercle = db.NewCircle();
			cercle.Center = tempCentralSymbolCenter;
			cercle.Radius = centralSymbolRadius;
			entitiesToDraw.Add(cercle);
			
			foreach (Point3d pt in pts)
			{
				Point3d tempPt = pt.Add(vector);
				Line3d line = new Line3d (tempCentralSymbolCenter, tempPt);
				// Trouver le point sur la droite qui a comme distance du points
				// central la distance du rayon de la marque du treillis.
				// Dessiner une ligne.
				ILineWrapper myLine =
					db.NewLine(tempPt,
					           line.EvaluatePoint(centralSymbolRadius / tempPt.DistanceTo(tempCentralSymbolCenter)));
				entitiesToDraw.Add(myLine);
			}
			// Cercle d'indication des fers longitudinaux/transversaux.
			double xCenter = tempCentralSymbolCenter.X + centralSymbolRadius / 2 +
				markRadius;
			double yCenter = tempCentralSymbolCenter.Y + centralSymbolRadius +
				markRadius;
			int nbOfMarkItem = 0;
			if(rebarGrid.ForegroundRebarGrid.Reference != Properties.Resources.None)
			{
				ICircleWrapper cercle2 = db.NewCircle();
				cercle2.Center = new Point3d(xCenter, yCenter, 0);
				cercle2.Radius = markRadius;
				entitiesToDraw.Add(cercle2);
				nbOfMarkItem++;
			}
			if(rebarGrid.BackgroundRebarGrid.Reference != Properties.Resources.None)
			{
				// Dessine la 2e marque seulement si elle est différente de
				// la première marque et s'il y a déjà une première marque.
				if(1 == nbOfMarkItem && !rebarGrid.HasSameRebarGrids){
					xCenter+= 11 * scale;
				}
				if(!rebarGrid.HasSameRebarGrids)
				{
					ICircleWrapper cercle2 = db.NewCircle();
					cercle2.Center = new Point3d(xCenter, yCenter, 0);
					cercle2.Radius = markRadius;
					entitiesToDraw.Add(cercle2);
				}
			}
			return entitiesToDraw;
		}
		
		
		public PromptResult GetUserInput()
		{
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			PromptResult pr;
			// Définir temporairement la variable système draqp1 avec une valeur plus
			// élevée de la mesure de la sensibilité de la souris lors d'un drag.
			// Ceci aura comme impact de rendre le drag beaucoup plus fluide.
			short prevVal = (Int16)Application.GetSystemVariable("DRAGP1");
			try{
				double valSW = prevVal * 1.5;
				Application.SetSystemVariable("DRAGP1", (Int16)Math.Min(valSW, 32767));
				pr = ed.Drag(this);
			}finally{
				// Tenter de redonner à son état initial draqp1 même s'il y a
				// eu exception.
				Application.SetSystemVariable("DRAGP1",
				                              prevVal);
			}
			return pr;
		}
		
		protected override SamplerStatus Sampler(JigPrompts prompts)
		{
			JigPromptPointOptions jigOpts =
				new JigPromptPointOptions("\n" +
				                          DrawingStrings.SymbolPosition);
			PromptPointResult pr = prompts.AcquirePoint(jigOpts);
			if (pr.Status == PromptStatus.OK)
			{
				if (centralSymbolCenter.Equals(pr.Value))
					return SamplerStatus.NoChange;
				else
				{
					centralSymbolCenter = pr.Value;
					return SamplerStatus.OK;
				}
			}
			else
				return SamplerStatus.Cancel;
		}
		
		protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
		{
			try{
				// Generate the line segments and
				// draw them using vectors.
				foreach (var item in
				         GenerateEntities(new Vector3d(0, 0, 0)))
				{
					((EntityWrapper)item).Entity.WorldDraw(draw);
					item.Dispose();
				}
			}
			finally{
				draw.SubEntityTraits.Color = 252;
			}
			return true;
		}
	}
	
}
