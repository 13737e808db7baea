// Stand-in for the platform's data binding: a control's Bind attribute in the markup names a path,
// the id of a component in the applet's CompList and then its properties, resolved by reflection
// (Bind="ServiceRequest.RequestType.IntakeInstructions").
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Controls
{
	public static class Binding
	{
		/// <summary>Fills every bound control from the components.</summary>
		public static void Read(Control root, ComponentList components)
		{
			foreach (Control control in root.Controls)
			{
				string path = BindPath(control);
				if (path != null)
				{
					// A related component on the path, set by its key since it was filled, is loaded to show its row.
					for (int dot = path.IndexOf('.', path.IndexOf('.') + 1); dot > 0; dot = path.IndexOf('.', dot + 1))
					{
						Component related = GetValue(components, path.Substring(0, dot)) as Component;
						if (related != null)
							related.LoadChangedKey();
					}
					object value = GetValue(components, path);
					if (control is ICheckBoxControl)
						((ICheckBoxControl)control).Checked = value is bool && (bool)value;
					else if (control is ListControl && value is Enum)
						Select((ListControl)control, (Enum)value);
					else if (control is ITextControl)
						((ITextControl)control).Text = Text(value);
				}
				Read(control, components);
			}
		}

		/// <summary>Selects the item that names the value, by any of the names the enum gives it.</summary>
		static void Select(ListControl list, Enum value)
		{
			foreach (ListItem item in list.Items)
			{
				if (Enum.IsDefined(value.GetType(), item.Value) && Enum.Parse(value.GetType(), item.Value).Equals(value))
					list.SelectedValue = item.Value;
			}
		}

		/// <summary>Writes the posted value of every bound control into the components; a read-only
		/// box, which takes no posted value, writes nothing back.</summary>
		public static void Write(Control root, ComponentList components)
		{
			foreach (Control control in root.Controls)
			{
				string path = BindPath(control);
				if (path != null)
				{
					if (control is ICheckBoxControl)
						SetValue(components, path, ((ICheckBoxControl)control).Checked);
					else if (control is IEditableTextControl && !(control is TextBox && ((TextBox)control).ReadOnly))
						SetValue(components, path, ((ITextControl)control).Text);
				}
				Write(control, components);
			}
		}

		/// <summary>A value as a control shows it: a date as yyyy-MM-dd, no date as nothing.</summary>
		public static string Text(object value)
		{
			if (!(value is DateTime))
				return Convert.ToString(value);
			DateTime date = (DateTime)value;
			return date == DateTime.MinValue ? "" : date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm");
		}

		/// <summary>The control of that id anywhere below the root.</summary>
		public static Control Find(Control root, string id)
		{
			foreach (Control control in root.Controls)
			{
				if (control.ID == id)
					return control;
				Control found = Find(control, id);
				if (found != null)
					return found;
			}
			return null;
		}

		static string BindPath(Control control)
		{
			IAttributeAccessor attributes = control as IAttributeAccessor;
			string path = attributes == null ? null : attributes.GetAttribute("Bind");
			return string.IsNullOrEmpty(path) ? null : path;
		}

		/// <summary>The value at a path, null where a link of it is missing.</summary>
		public static object GetValue(ComponentList components, string path)
		{
			int first = path.IndexOf('.');
			object root = components.GetByID(first < 0 ? path : path.Substring(0, first));
			return first < 0 ? root : GetPath(root, path.Substring(first + 1));
		}

		/// <summary>The value of a property path of an object.</summary>
		public static object GetPath(object target, string path)
		{
			foreach (string name in path.Split('.'))
			{
				PropertyInfo property = target == null ? null : target.GetType().GetProperty(name);
				target = property == null ? null : property.GetValue(target, null);
			}
			return target;
		}

		/// <summary>Sets the property at a path, converting text to its type; an empty text clears it.</summary>
		public static void SetValue(ComponentList components, string path, object value)
		{
			int first = path.IndexOf('.');
			if (first > 0)
				SetPath(components.GetByID(path.Substring(0, first)), path.Substring(first + 1), value);
		}

		/// <summary>
		/// True when the text is empty or converts to the type, as a box's text is written into a
		/// property of that type: "abc" is no number, "tomorrow" no date.
		/// </summary>
		public static bool Converts(string text, Type type)
		{
			bool bConverts = true;
			try
			{
				if (text != "")
				{
					Convert.ChangeType(text, type);
				}
			}
			catch (FormatException)
			{
				bConverts = false;
			}
			catch (OverflowException)
			{
				bConverts = false;
			}
			return bConverts;
		}

		/// <summary>
		/// The type of the property at a path (a nullable one's underlying type); null where a link
		/// of the path is missing.
		/// </summary>
		public static Type TypeAt(ComponentList components, string path)
		{
			int iLast = path.LastIndexOf('.');
			object oTarget = iLast < 0 ? null : GetValue(components, path.Substring(0, iLast));
			PropertyInfo oProperty = oTarget == null ? null : oTarget.GetType().GetProperty(path.Substring(iLast + 1));
			if (oProperty == null)
			{
				return null;
			}
			return Nullable.GetUnderlyingType(oProperty.PropertyType) ?? oProperty.PropertyType;
		}

		public static void SetPath(object root, string path, object value)
		{
			int last = path.LastIndexOf('.');
			object target = last < 0 ? root : GetPath(root, path.Substring(0, last));
			PropertyInfo property = target == null ? null : target.GetType().GetProperty(path.Substring(last + 1));
			if (property == null || !property.CanWrite)
				return;
			Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
			// A text not of the property's kind leaves the property as it was: the page's check
			// names the box.
			if (value is string && !type.IsEnum && type != typeof(string) && !Converts((string)value, type))
			{
				return;
			}
			if (value is string && type.IsEnum)
				value = (string)value == "" ? null : Enum.Parse(type, (string)value, true);
			else if (value is string && type != typeof(string))
				value = (string)value == "" ? null : Convert.ChangeType(value, type);
			if (value == null && type.IsValueType && property.PropertyType == type)
				value = Activator.CreateInstance(type);
			property.SetValue(target, value, null);
		}
	}
}
