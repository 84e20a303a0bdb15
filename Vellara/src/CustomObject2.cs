using System;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Wrappers.AutoCAD;

namespace Vellara {
	// Le fait de copier/coller une polyligne hérite l'objet dérivé de CustomObject2
	// comme si l'objet avait été créé avec AddBarCmd, ce sont les données étendues qui
	// font foi. Cependant, le fait de faire RacCmd sur la nouvelle polyligne fait
	// correctement le copier coller de l'annotation comme quoi c'est une barre. Il y a
	// donc une transition des classes. La nouvelle classe est CustomObject2, les anciennes
	// classes sont celles sans 2.
	/// <summary>
	///   Provides the methods to fully implement an object that feeds from a bar
	///   polyline.
	/// </summary>
	public abstract class CustomObject2 {
		protected readonly TypedValue[] typedValues;

		protected CustomObjectType customObjectType;

		public IEntityWrapper SupportEntity { get; }

		protected CustomObject2(IEntityWrapper supportEntity) {
			SupportEntity = supportEntity ??
				throw new ArgumentNullException(nameof(supportEntity));
			typedValues = supportEntity.GetXDataForApplication("VELLARA");
			if(typedValues.Length == 0) {
				return;
			}
			if(typedValues.Length < 3) {
				throw new WrongExtendedDataException(
					$"Les données étendues de l'objet #{supportEntity.Handle}" +
					" ne sont pas correctes (elles contiennent moins de 3 valeurs).");
			}
			if(typedValues[1].TypeCode != (int)DxfCode.ExtendedDataInteger16) {
				throw new WrongExtendedDataException(
					"Problème de lecture du type d'objet dans les données" +
					$" étendues de l'objet #{supportEntity.Handle}.");
			}
		}
	}
}
