using UnityEngine;

namespace RenreTo.GUI 
{
	/// <summary>
	/// This class represents an on/off button that can be toggened by the user.
	/// </summary>
	public class Toggle : Widget
	{
		/// <summary>
		/// Occurs when the toogle is toggled.
		/// </summary>
		public event ToggledHandler OnToggled;

		/// <summary>
		/// The toogle content.
		/// </summary>
		protected GUIContent content;

		/// <summary>
		/// Determines if toggle is toggled or not.
		/// </summary>
		internal bool toggled;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.Toggle"/> class.
		/// </summary>
		/// <param name='name'>
		/// Unique name for the widget.
		/// </param>
		public Toggle(string name) : this(name, new GUIContent()) 
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.Toggle"/> class.
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='text'>
		/// Text.
		/// </param>
		public Toggle(string name, string text) : this(name, new GUIContent(text))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.Toggle"/> class.
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='image'>
		/// Image.
		/// </param>
		public Toggle(string name, Texture image) : this(name, new GUIContent(image))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.Toggle"/> class.
		/// Creates a new wigdet with the given name and GUIContent.
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='content'>
		/// Content.
		/// </param>
		/// <see cref="GUIContent"/>
		public Toggle(string name, GUIContent content) : base(name)
		{
			// A null content is replaced, so the content getters and setters never dereference
			// null.
			this.content = content == null ? new GUIContent() : content;
		}

		public string GetText()
		{
			return this.content.text;
		}

		public void SetText(string text)
		{
			this.content.text = text;
		}

		public Texture GetImage()
		{
			return this.content.image;
		}

		public void SetImage(string path)
		{
			// Resources.Load returns null when no Texture exists at the path, which clears the
			// image.
			this.content.image = (Texture)Resources.Load(path, typeof(Texture));
		}

		public void SetImage(Texture image)
		{
			this.content.image = image;
		}

		public string GetTooltip()
		{
			return this.content.tooltip;
		}

		public void SetTooltip(string tooltip)
		{
			this.content.tooltip = tooltip;
		}

		public bool IsToggled()
		{
			return this.toggled;
		}

		/// <summary>
		/// Unlike DrawWidget, this fires the handlers even when the value does not change.
		/// ToggleGroup relies on these calls to react.
		/// </summary>
		public void SetToggled(bool toggled)
		{
			this.toggled = toggled;
			this.FireToggleHandlers();
		}

		public override Vector2 GetPreferredSize ()
		{
			// Same sizing rules as TextField, but measured with the full content, which includes
			// the image.
			if (this.style == null)
				return this.GetSize();

			Vector2 constrainedSize = this.GetSize();
			if (constrainedSize.x > 0 && constrainedSize.y > 0)
			{
				return constrainedSize;
			}
			else if(constrainedSize.x > 0)
			{
				float fixedWidth = this.style.fixedWidth;
				// The width is forced for CalcHeight and then restored, so the style keeps its own
				// fixedWidth.
				this.style.fixedWidth = constrainedSize.x;
				Vector2 size = new Vector2(constrainedSize.x, style.CalcHeight(this.content, constrainedSize.x));	
				this.style.fixedWidth = fixedWidth;
				return size;
			}
			else if(constrainedSize.y > 0)
			{
				float fixedHeight = this.style.fixedHeight;
				this.style.fixedHeight = constrainedSize.y;
				float minWidth, maxWidth;
				this.style.CalcMinMaxWidth(this.content, out minWidth, out maxWidth);
				Vector2 size = new Vector2(maxWidth, constrainedSize.y);
				this.style.fixedHeight = fixedHeight;
				return size;
			}
			else
			{
				return this.style.CalcSize(this.content);
			}
		}

		public override bool HasHandlers ()
		{
			return (this.OnToggled != null && this.OnToggled.GetInvocationList().Length > 0 || base.HasHandlers());
		}

		protected override void DrawWidget ()
		{
			// GUI.Toggle returns the new state. Handlers fire only when a click actually changed
			// it.
			bool oldToggled = this.toggled;
			if(this.style != null)
			{
				this.toggled = UnityEngine.GUI.Toggle(GetRect(), this.toggled, this.content, this.style);
			}
			else
			{
				this.toggled = UnityEngine.GUI.Toggle(GetRect(), this.toggled, this.content);
			}
			if(oldToggled != this.toggled)
			{
				this.FireToggleHandlers();
			}
		}

		private void FireToggleHandlers()
		{
			if(this.OnToggled != null)
			{
				this.OnToggled(this);
			}
		}
	}
}
