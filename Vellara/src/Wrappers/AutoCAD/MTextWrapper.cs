/*
 * Wraps MText, exposing its rotation and fragment explosion. The constructor takes any Entity, and
 * each member casts it to MText.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class MTextWrapper : EntityWrapper, IMTextWrapper
    {
        public MText MText => (MText) DBObject;

        public double Rotation
        {
            get => MText.Rotation;
            set => MText.Rotation = value;
        }

        public MTextWrapper(Entity entity) : base(entity)
        {
        }

        public void ExplodeFragments(MTextFragmentCallback callback, object userData)
        {
            // The native call invokes the callback once for each text fragment and hands userData
            // to it unchanged.
            MText.ExplodeFragments(callback, userData);
        }
    }
}
