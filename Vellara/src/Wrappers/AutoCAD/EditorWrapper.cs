/*
 * Adapts the AutoCAD Editor to IEditorWrapper, so prompting, selection, view and message calls go
 * through wrapper types. Options built by the NewPrompt...Options methods are later passed back to
 * the matching Get method. That method casts them to their concrete wrapper to reach the native
 * options and returns the native result inside a new result wrapper. Every member delegates to the
 * one Editor given at construction, so all prompts run against that editor.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    internal class EditorWrapper : IEditorWrapper
    {
        /// <summary>
        /// Exposed so callers can still reach the native editor. It is set once in the constructor
        /// and cannot be null there.
        /// </summary>
        public Editor Editor { get; }

        public EditorWrapper(Editor editor)
        {
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
        }

        public IPromptEntityResultWrapper GetEntity(IPromptEntityOptionsWrapper options)
        {
            // Works only with options built by NewPromptEntityOptions (a
            // PromptEntityOptionsWrapper). Any other implementation throws InvalidCastException,
            // and null throws NullReferenceException when the property is read.
            var promptEntityOptions = ((PromptEntityOptionsWrapper) options).PromptEntityOptions;

            return new PromptEntityResultWrapper(Editor.GetEntity(promptEntityOptions));
        }

        public IPromptPointResultWrapper GetPoint(IPromptPointOptionsWrapper options)
        {
            var promptPointOptions = ((PromptPointOptionsWrapper) options).PromptPointOptions;

            return new PromptPointResultWrapper(Editor.GetPoint(promptPointOptions));
        }

        /// <summary>
        /// Builds no options object; the message string goes straight to the native GetPoint.
        /// </summary>
        public IPromptPointResultWrapper GetPoint(string message)
        {
            return new PromptPointResultWrapper(Editor.GetPoint(message));
        }

        public void WriteMessage(string message)
        {
            Editor.WriteMessage(message);
        }

        public IPromptSelectionResultWrapper GetSelection(SelectionFilter selectionFilter)
        {
            return new PromptSelectionResultWrapper(Editor.GetSelection(selectionFilter));
        }

        public void UpdateScreen()
        {
            Editor.UpdateScreen();
        }

        /// <summary>
        /// The filter must not be null here. The parameterless overload further down selects with
        /// no filter.
        /// </summary>
        public IPromptSelectionResultWrapper SelectAll(SelectionFilter selectionFilter)
        {
            if (selectionFilter == null)
            {
                throw new ArgumentNullException(nameof(selectionFilter));
            }

            return new PromptSelectionResultWrapper(Editor.SelectAll(selectionFilter));
        }

        public void Regen()
        {
            Editor.Regen();
        }

        public IPromptResultWrapper GetString(PromptStringOptions options)
        {
            return new PromptResultWrapper(Editor.GetString(options));
        }

        public IPromptPointResultWrapper GetCorner(PromptCornerOptions options)
        {
            return new PromptPointResultWrapper(Editor.GetCorner(options));
        }

        /// <summary>
        /// Returns the pickfirst set, meaning the objects already selected when the command
        /// started.
        /// </summary>
        public IPromptSelectionResultWrapper SelectImplied()
        {
            return new PromptSelectionResultWrapper(Editor.SelectImplied());
        }

        /// <summary>
        /// Pairs with SetCurrentView: the view wrapper returned here can be changed and handed
        /// back, because SetCurrentView casts it to ViewTableRecordWrapper.
        /// </summary>
        public IViewTableRecordWrapper GetCurrentView()
        {
            return new ViewTableRecordWrapper(Editor.GetCurrentView());
        }

        public IPromptResultWrapper GetKeywords(PromptKeywordOptions options)
        {
            return new PromptResultWrapper(Editor.GetKeywords(options));
        }

        public IPromptPointResultWrapper Drag(ISelectionSetWrapper selectionSet, string message, DragCallback callback)
        {
            // The selection set must be a SelectionSetWrapper. AutoCAD invokes the callback as the
            // cursor moves, and the result holds the final point.
            var selectionSet2 = ((SelectionSetWrapper) selectionSet).SelectionSet;

            return new PromptPointResultWrapper(Editor.Drag(selectionSet2, message, callback));
        }

        /// <summary>
        /// Takes object, and the cast selects the DrawJig overload of Editor.Drag. Any other type,
        /// an EntityJig included, throws InvalidCastException.
        /// </summary>
        public IPromptResultWrapper Drag(object jig)
        {
            if (jig == null)
            {
                throw new ArgumentNullException(nameof(jig));
            }

            return new PromptResultWrapper(Editor.Drag((DrawJig) jig));
        }

        public void SetCurrentView(IViewTableRecordWrapper view)
        {
            Editor.SetCurrentView(((ViewTableRecordWrapper) view).ViewTableRecord);
        }

        public IPromptSelectionResultWrapper SelectAll()
        {
            return new PromptSelectionResultWrapper(Editor.SelectAll());
        }

        public IPromptIntegerResultWrapper GetInteger(IPromptIntegerOptionsWrapper options)
        {
            var promptIntegerOptions = ((PromptIntegerOptionsWrapper) options).PromptIntegerOptions;

            return new PromptIntegerResultWrapper(Editor.GetInteger(promptIntegerOptions));
        }

        public IPromptPointOptionsWrapper NewPromptPointOptions(string message)
        {
            // Options factories like this one wrap a new native options object built from the
            // message. The wrapper is meant to be passed to the matching Get method. A null, empty
            // or whitespace message throws ArgumentException before any native object is created.
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(message));
            }

            return new PromptPointOptionsWrapper(new PromptPointOptions(message));
        }

        public IPromptEntityOptionsWrapper NewPromptEntityOptions(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(message));
            }

            return new PromptEntityOptionsWrapper(new PromptEntityOptions(message));
        }

        public IPromptDoubleOptionsWrapper NewPromptDoubleOptions(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(message));
            }

            return new PromptDoubleOptionsWrapper(new PromptDoubleOptions(message));
        }

        public IPromptDistanceOptionsWrapper NewPromptDistanceOptions(string message)
        {
            // The message reaches the PromptDistanceOptions constructor as given, with no
            // whitespace check in this method.
            return new PromptDistanceOptionsWrapper(new PromptDistanceOptions(message));
        }

        public IPromptDoubleResultWrapper GetDistance(IPromptDistanceOptionsWrapper options)
        {
            var promptDistanceOptions = ((PromptDistanceOptionsWrapper) options).PromptDistanceOptions;

            // Distance input comes back as a double result, the same result wrapper type that
            // GetAngle and GetDouble return.
            return new PromptDoubleResultWrapper(Editor.GetDistance(promptDistanceOptions));
        }

        public IPromptAngleOptionsWrapper NewPromptAngleOptions(string message)
        {
            return new PromptAngleOptionsWrapper(new PromptAngleOptions(message));
        }

        public IPromptDoubleResultWrapper GetAngle(IPromptAngleOptionsWrapper options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // The null check above throws ArgumentNullException. Options that are not null but are
            // of another class still throw InvalidCastException here.
            var promptAngleOptions = ((PromptAngleOptionsWrapper) options).PromptAngleOptions;

            return new PromptDoubleResultWrapper(Editor.GetAngle(promptAngleOptions));
        }

        public IPromptIntegerOptionsWrapper NewPromptIntegerOptions(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(message));
            }

            return new PromptIntegerOptionsWrapper(new PromptIntegerOptions(message));
        }

        public IPromptDoubleResultWrapper GetDouble(IPromptDoubleOptionsWrapper options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var promptDoubleOptions = ((PromptDoubleOptionsWrapper) options).PromptDoubleOptions;

            return new PromptDoubleResultWrapper(Editor.GetDouble(promptDoubleOptions));
        }

        /// <summary>
        /// Read from the editor on each access, so it reflects the current UCS. Multiplying a UCS
        /// point by this matrix gives world coordinates.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem => Editor.CurrentUserCoordinateSystem;

        /// <summary>
        /// Subscriptions pass straight to the native event. Handlers therefore receive native
        /// SelectionAddedEventArgs, and removing a handler needs the same delegate instance that
        /// was added.
        /// </summary>
        public event SelectionAddedEventHandler SelectionAdded
        {
            add => Editor.SelectionAdded += value;
            remove => Editor.SelectionAdded -= value;
        }
    }
}
