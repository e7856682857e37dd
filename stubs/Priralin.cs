// Stand-in for Priralin, the maker's UI library (not to be had here). Layouts are XML files in
// Resources/UI: each element is a control (Control, Container, Label or Button) with a name, and a
// label's text in its text attribute. Nothing is drawn; the host reads the tree and presses buttons
// with Press, as a touch would.
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Priralin
{
	public class UIControl
	{
		public string name = string.Empty;

		/// <summary>
		/// Offset from the control's place, in fractions of the screen; popups slide by it.
		/// </summary>
		public Vector2 position;

		public readonly List<UIControl> children = new List<UIControl>();

		public T FindControl<T>(string controlName, bool recursive) where T : UIControl
		{
			foreach (UIControl child in children)
			{
				if (child.name == controlName && child is T)
					return (T)child;

				T found = recursive ? child.FindControl<T>(controlName, true) : null;
				if (found != null)
					return found;
			}
			return null;
		}
	}

	public class UIControl_Container : UIControl
	{
	}

	public class UILabelInfo
	{
		public string color = "255,255,255,255";
	}

	public class UIControl_Label : UIControl
	{
		static readonly UILabelInfo sharedInfo = new UILabelInfo();

		public string text = string.Empty;

		/// <summary>
		/// Shared by every label until MakeInfoUnique gives this one its own.
		/// </summary>
		public UILabelInfo info = sharedInfo;

		public void MakeInfoUnique()
		{
			info = new UILabelInfo { color = info.color };
		}
	}

	public class UIControl_Button : UIControl
	{
		int pressedFrame = -1;

		/// <summary>
		/// For the host: the button is touched in the next frame.
		/// </summary>
		public void Press()
		{
			pressedFrame = Time.frameCount + 1;
		}

		// Held down in this frame.
		public bool Clicked()
		{
			return pressedFrame == Time.frameCount;
		}

		// The touch is answered once, whoever asks first.
		public bool ClickedOnce()
		{
			if (!Clicked())
				return false;

			pressedFrame = -1;
			return true;
		}

		public void SetTextInChildLabels(string text)
		{
			SetText(this, text);
		}

		static void SetText(UIControl control, string text)
		{
			foreach (UIControl child in control.children)
			{
				if (child is UIControl_Label)
					((UIControl_Label)child).text = text;
				SetText(child, text);
			}
		}
	}

	/// <summary>
	/// The root of everything shown.
	/// </summary>
	public class UISystem : UIControl
	{
		public static T CreateControl<T>(string layoutName) where T : UIControl
		{
			TextAsset layout = Resources.Load("UI/" + layoutName) as TextAsset;
			if (layout == null)
				return null;

			return Build(XElement.Parse(layout.text)) as T;
		}

		static UIControl Build(XElement element)
		{
			UIControl control;
			switch (element.Name.LocalName)
			{
			case "Container":
				control = new UIControl_Container();
				break;
			case "Label":
				control = new UIControl_Label { text = (string)element.Attribute("text") ?? string.Empty };
				break;
			case "Button":
				control = new UIControl_Button();
				break;
			default:
				control = new UIControl();
				break;
			}
			control.name = (string)element.Attribute("name") ?? string.Empty;

			foreach (XElement child in element.Elements())
				control.children.Add(Build(child));

			return control;
		}

		/// <summary>
		/// Index -1 puts the control in front of the others.
		/// </summary>
		public void Add<T>(T control, bool visible, int index) where T : UIControl
		{
			if (index < 0 || index > children.Count)
				children.Add(control);
			else
				children.Insert(index, control);
		}

		public void Remove(UIControl control)
		{
			children.Remove(control);
		}
	}
}
