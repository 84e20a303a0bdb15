/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput selection types: SelectionFilter (with the matcher that
 * SelectAll/GetSelection apply), SelectionSet, SelectedObject and the SelectionAdded event.
 *
 * Filter rules (the DXF group codes the add-in uses): 0 = the entity's DXF name, 8 = its layer (both case-blind,
 * with AutoCAD's wild-cards * ? # @ . [..] ~ ` and "," between alternatives), 70 = the LWPOLYLINE flags
 * (1 closed; the stand-in's polylines have no linetype generation, flag 128) compared for equality, 1001 = the entity has xdata of a matching regapp;
 * -4 "<AND" "<OR" "<XOR" "<NOT" ... "AND>" "OR>" "XOR>" "NOT>" group the items; the top level is an AND.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
	public class SelectionFilter
	{
		private readonly TypedValue[] values;

		public SelectionFilter(TypedValue[] value)
		{
			values = value ?? throw new ArgumentNullException(nameof(value));
		}

		internal bool Matches(Entity entity)
		{
			int index = 0;
			return Operands(entity, ref index, null).All(match => match);
		}

		/// <summary>Evaluates the items from index up to the closing -4 operator (or the end when closer is null).</summary>
		private List<bool> Operands(Entity entity, ref int index, string closer)
		{
			List<bool> operands = new List<bool>();
			while (index < values.Length)
			{
				TypedValue item = values[index++];
				if (item.TypeCode != -4)
				{
					operands.Add(Matches(entity, item));
					continue;
				}

				string op = Convert.ToString(item.Value).Trim().ToUpperInvariant();
				if (op == closer)
				{
					return operands;
				}

				if (!op.StartsWith("<"))
				{
					throw new NotSupportedException("Selection filter operator " + op);
				}

				string name = op.Substring(1);
				List<bool> group = Operands(entity, ref index, name + ">");
				switch (name)
				{
					case "AND":
						operands.Add(group.All(match => match));
						break;
					case "OR":
						operands.Add(group.Any(match => match));
						break;
					case "XOR":
						operands.Add(group.Count(match => match) == 1);
						break;
					case "NOT":
						operands.Add(!group.All(match => match));
						break;
					default:
						throw new NotSupportedException("Selection filter operator " + op);
				}
			}

			if (closer != null)
			{
				throw new ArgumentException("Selection filter: " + closer + " missing");
			}

			return operands;
		}

		private static bool Matches(Entity entity, TypedValue item)
		{
			switch (item.TypeCode)
			{
				case 0:
					return WcMatch(entity.GetRXClass().DxfName, Convert.ToString(item.Value));
				case 8:
					return WcMatch(entity.Layer, Convert.ToString(item.Value));
				case 70:
					return entity is Polyline polyline && (polyline.Closed ? 1 : 0) == Convert.ToInt32(item.Value);
				case 1001:
					return entity.XDataApplications.Any(application => WcMatch(application, Convert.ToString(item.Value)));
				default:
					throw new NotSupportedException("Selection filter code " + item.TypeCode);
			}
		}

		/// <summary>AutoCAD's wild-card match, case ignored.</summary>
		internal static bool WcMatch(string text, string pattern)
		{
			text = text ?? string.Empty;
			foreach (string alternative in Alternatives(pattern ?? string.Empty))
			{
				bool negate = alternative.StartsWith("~");
				StringBuilder regex = new StringBuilder("^");
				for (int i = negate ? 1 : 0; i < alternative.Length; i++)
				{
					char c = alternative[i];
					switch (c)
					{
						case '`':
							if (i + 1 < alternative.Length)
							{
								regex.Append(Regex.Escape(alternative[++i].ToString()));
							}
							break;
						case '*':
							regex.Append(".*");
							break;
						case '?':
							regex.Append('.');
							break;
						case '#':
							regex.Append("[0-9]");
							break;
						case '@':
							regex.Append("[A-Za-z]");
							break;
						case '.':
							regex.Append("[^A-Za-z0-9]");
							break;
						case '[':
							int end = alternative.IndexOf(']', i + 1);
							if (end < 0)
							{
								regex.Append(@"\[");
								break;
							}

							string set = alternative.Substring(i + 1, end - i - 1);
							bool notIn = set.StartsWith("~");
							regex.Append(notIn ? "[^" : "[").Append((notIn ? set.Substring(1) : set).Replace(@"\", @"\\").Replace("^", @"\^")).Append(']');
							i = end;
							break;
						default:
							regex.Append(Regex.Escape(c.ToString()));
							break;
					}
				}

				if (Regex.IsMatch(text, regex.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline) != negate)
				{
					return true;
				}
			}

			return false;
		}

		private static IEnumerable<string> Alternatives(string pattern)
		{
			int start = 0;
			for (int i = 0; i < pattern.Length; i++)
			{
				if (pattern[i] == '`')
				{
					i++;
				}
				else if (pattern[i] == ',')
				{
					yield return pattern.Substring(start, i - start);
					start = i + 1;
				}
			}

			yield return pattern.Substring(start);
		}
	}

	public class SelectedObject
	{
		internal SelectedObject(ObjectId objectId)
		{
			ObjectId = objectId;
		}

		public ObjectId ObjectId { get; }
	}

	public class SelectionSet : IEnumerable
	{
		private readonly List<SelectedObject> items;

		internal SelectionSet(IEnumerable<ObjectId> ids)
		{
			items = ids.Select(id => new SelectedObject(id)).ToList();
		}

		public int Count => items.Count;

		public SelectedObject this[int index] => items[index];

		public static SelectionSet FromObjectIds(ObjectId[] ids)
		{
			return new SelectionSet(ids);
		}

		internal ObjectId[] GetObjectIds() => items.Select(item => item.ObjectId).ToArray();

		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}

	public class SelectionAddedEventArgs : EventArgs
	{
		private readonly HashSet<int> removed = new HashSet<int>();

		internal SelectionAddedEventArgs(SelectionSet addedObjects)
		{
			AddedObjects = addedObjects;
		}

		public SelectionSet AddedObjects { get; }

		/// <summary>Takes the object at index (in AddedObjects, which does not change) out of the selection.</summary>
		public void Remove(int index)
		{
			removed.Add(index);
		}

		internal IEnumerable<ObjectId> Kept => AddedObjects.GetObjectIds().Where((id, index) => !removed.Contains(index));
	}

	public delegate void SelectionAddedEventHandler(object sender, SelectionAddedEventArgs e);
}
