/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput prompt options and keywords (only the members the add-in
 * uses). Editor.cs reads the answers; keyword matching (local name, "_" + global name, capital letters, unique
 * start) lives in KeywordCollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
	public class Keyword
	{
		internal Keyword(string globalName, string localName)
		{
			GlobalName = globalName;
			LocalName = localName;
		}

		public string GlobalName { get; }

		public string LocalName { get; }
	}

	public class KeywordCollection : IEnumerable
	{
		private readonly List<Keyword> keywords = new List<Keyword>();

		public int Count => keywords.Count;

		/// <summary>Global name of the keyword that Enter gives.</summary>
		public string Default { get; set; }

		public void Add(string globalName)
		{
			Add(globalName, globalName);
		}

		public void Add(string globalName, string localName)
		{
			keywords.Add(new Keyword(globalName, localName));
		}

		public IEnumerator GetEnumerator() => keywords.GetEnumerator();

		internal string Display => string.Join("/", keywords.Select(k => k.LocalName));

		internal Keyword DefaultKeyword => keywords.FirstOrDefault(k => k.GlobalName == Default);

		/// <summary>
		/// The keyword that the input names: "_" + a global name, else a local name (then a global name); each by its
		/// full name, its capital letters, or a start that only one keyword has (case ignored). Null if none.
		/// </summary>
		internal Keyword Match(string input)
		{
			string text = input.Trim();
			if (text.StartsWith("_"))
			{
				return Match(text.Substring(1), k => k.GlobalName);
			}

			return Match(text, k => k.LocalName) ?? Match(text, k => k.GlobalName);
		}

		private Keyword Match(string text, Func<Keyword, string> name)
		{
			if (text.Length == 0)
			{
				return null;
			}

			Keyword found = keywords.FirstOrDefault(k => string.Equals(name(k), text, StringComparison.OrdinalIgnoreCase))
				?? keywords.FirstOrDefault(k => string.Equals(new string(name(k).Where(char.IsUpper).ToArray()), text, StringComparison.OrdinalIgnoreCase));
			if (found != null)
			{
				return found;
			}

			List<Keyword> starts = keywords.Where(k => name(k).StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList();
			return starts.Count == 1 ? starts[0] : null;
		}
	}

	public abstract class PromptOptions
	{
		protected PromptOptions(string message)
		{
			Message = message;
		}

		public string Message { get; set; }

		public KeywordCollection Keywords { get; } = new KeywordCollection();

		public bool AppendKeywordsToMessage { get; set; }

		/// <summary>Whether Enter alone is accepted (status None).</summary>
		public bool AllowNone { get; set; }

		/// <summary>The message as the command line shows it.</summary>
		internal virtual string Prompt
		{
			get
			{
				if (!AppendKeywordsToMessage || Keywords.Count == 0)
				{
					return Message;
				}

				string text = Message.TrimEnd().TrimEnd(':').TrimEnd();
				Keyword defaultKeyword = Keywords.DefaultKeyword;
				return text + " [" + Keywords.Display + "]" + (defaultKeyword == null ? "" : " <" + defaultKeyword.LocalName + ">") + ": ";
			}
		}
	}

	public class PromptCornerOptions : PromptOptions
	{
		public PromptCornerOptions(string message, Point3d basePoint) : base(message)
		{
			BasePoint = basePoint;
		}

		protected PromptCornerOptions(string message) : base(message)
		{
		}

		public Point3d BasePoint { get; set; }
	}

	public class PromptPointOptions : PromptCornerOptions
	{
		public PromptPointOptions(string message) : base(message)
		{
		}

		public bool UseBasePoint { get; set; }
	}

	public class PromptEntityOptions : PromptOptions
	{
		private readonly List<KeyValuePair<Type, bool>> allowedClasses = new List<KeyValuePair<Type, bool>>();

		public PromptEntityOptions(string message) : base(message)
		{
		}

		internal string RejectMessage { get; private set; }

		public void SetRejectMessage(string message)
		{
			RejectMessage = message;
		}

		public void AddAllowedClass(Type type, bool exactMatch)
		{
			allowedClasses.Add(new KeyValuePair<Type, bool>(type, exactMatch));
		}

		/// <summary>Whether an object of this type may be picked (any type when no class was added).</summary>
		internal bool IsAllowed(Type type)
		{
			return allowedClasses.Count == 0 || allowedClasses.Any(c => c.Value ? c.Key == type : c.Key.IsAssignableFrom(type));
		}
	}

	public class PromptStringOptions : PromptOptions
	{
		public PromptStringOptions(string message) : base(message)
		{
		}
	}

	public class PromptKeywordOptions : PromptOptions
	{
		public PromptKeywordOptions(string message) : base(message)
		{
		}
	}

	public abstract class PromptNumericalOptions : PromptOptions
	{
		protected PromptNumericalOptions(string message) : base(message)
		{
		}

		public bool AllowZero { get; set; } = true;

		public bool AllowNegative { get; set; } = true;

		/// <summary>Whether a default value was given: Enter then answers it.</summary>
		internal bool HasDefault { get; set; }
	}

	public class PromptDoubleOptions : PromptNumericalOptions
	{
		private double defaultValue;

		public PromptDoubleOptions(string message) : base(message)
		{
		}

		public double DefaultValue
		{
			get => defaultValue;
			set { defaultValue = value; HasDefault = true; }
		}

		internal override string Prompt => HasDefault ? base.Prompt.TrimEnd().TrimEnd(':').TrimEnd() + " <" + Editor.Format(DefaultValue) + ">: " : base.Prompt;
	}

	public class PromptDistanceOptions : PromptDoubleOptions
	{
		public PromptDistanceOptions(string message) : base(message)
		{
		}

		public Point3d BasePoint { get; set; }

		public bool UseBasePoint { get; set; }

		public bool Only2d { get; set; }
	}

	public class PromptAngleOptions : PromptOptions
	{
		public PromptAngleOptions(string message) : base(message)
		{
		}

		public Point3d BasePoint { get; set; }

		public bool UseBasePoint { get; set; }
	}

	public class PromptIntegerOptions : PromptNumericalOptions
	{
		private int defaultValue;

		public PromptIntegerOptions(string message) : base(message)
		{
		}

		public int DefaultValue
		{
			get => defaultValue;
			set { defaultValue = value; HasDefault = true; }
		}

		public int LowerLimit { get; set; } = int.MinValue;

		internal override string Prompt => HasDefault ? base.Prompt.TrimEnd().TrimEnd(':').TrimEnd() + " <" + DefaultValue + ">: " : base.Prompt;
	}
}
