/*
 * Holds named child widgets in a dictionary for lookup and in a name list that sets their order.
 * The list is walked forward when drawing and backward when hit testing, so the last name is drawn
 * on top and checked first; BringToFront and SendToBack only reorder it. Adding, inserting or
 * removing a child sets or clears its parent and invalidates the container, and InternalInvalidate
 * then lays the children out again. Get resolves slash-separated paths through nested containers
 * and composites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenreTo.GUI
{
	/// <summary>
	/// Implementación de Widget de tipo Contenedor
	/// </summary>
	public class Container : Widget
	{
		/// <summary>
		/// The two collections must hold the same names. Each name appears once, because it is the
		/// dictionary key.
		/// </summary>
		protected Dictionary<string, Widget> children = new Dictionary<string, Widget>();
		protected List<string> childrenNames = new List<string>();
		
		public Container(string name) : base(name)
		{
		}
		
		public override void Destroy()
		{
			base.Destroy();
			
			// Walks backward because Remove takes each name out of the list during the loop.
			for(int i = childrenNames.Count - 1 ; i >= 0 ; i--)
			{
				Widget widget = children[childrenNames[i]];
				Remove(widget);
				widget.Destroy();
			}
		}

		public virtual void Add(Widget widget)
		{
			if(widget == null)
			{
				return;
			}

			childrenNames.Add(widget.GetName());
			widget.SetParent(this);
			children.Add(widget.GetName(), widget);

			Invalidate();
		}
		
		public virtual void Insert(int index, Widget widget)
		{
			// Null widgets, names already present and indices outside 0..Count are ignored. An
			// index equal to Count appends, so with three children Insert(3, w) puts w on top.
			if(widget == null || childrenNames.Contains(widget.GetName())
				|| index < 0 || index > childrenNames.Count)
			{
				return;
			}
			
			childrenNames.Insert(index, widget.GetName());
			widget.SetParent(this);
			children.Add(widget.GetName(), widget);
			
			Invalidate();
		}

		public virtual bool Remove(Widget widget)
		{
			// Lookup is by name. Only when the dictionary held that name is the widget unparented,
			// detached and destroyed, and the container invalidated.
			bool removed = children.Remove(widget.GetName());
			childrenNames.Remove(widget.GetName());

			if(removed)
			{
				widget.SetParent(null);
	            widget.Detach();
				widget.Destroy();
				Invalidate();
			}
			
			return removed;
		}

		public virtual bool Remove(string name)
		{
			if(children.ContainsKey(name))
			{
				return Remove(children[name]);
			}
			
			return false;
		}
		
		public virtual void RemoveAll()
		{
			while(children.Count > 0)
			{
				// Always removes the first name, so children go in list order until the dictionary
				// is empty.
				Remove(children[childrenNames[0]]);
			}
		}
		
		public virtual void SetAlphaRecursivelly(float alpha)
		{
			SetAlpha(alpha);

			// Children get the alpha scaled by this container's parent alpha; for example, 0.5
			// with a parent alpha of 0.8 gives 0.4. Nested containers apply the same rule.
			float a = alpha * (parent == null ? 1 : parent.GetColor().a);

			foreach(Widget widget in children.Values)
			{
				if(widget is Container)
				{
					((Container)widget).SetAlphaRecursivelly(a);
				}
				else
				{
					widget.SetAlpha(a);
				}
			}
		}

		public bool Contains(Widget widget)
		{
			if(widget == null)
			{
				return false;
			}
			
			if(children.ContainsKey(widget.GetName()))
			{
				Widget w = children[widget.GetName()];

				return w.Equals(widget);
			}
			
			return false;
		}

		public bool Contains(string name)
		{
			return children.ContainsKey(name);
		}

		public virtual int GetChildCount()
		{
			return children.Count;
		}

		/// <summary>
		/// Permite encontrar un widget dentro de un árbol de contenedores a partir de
		/// un path tipo subdirectorios, como el siguiente: rootContainer/childContainer/childWidget
		/// </summary>
		public virtual Widget Get(string widgetPath)
		{
			if(string.IsNullOrEmpty(widgetPath))
			{
				return null;
			}

			// Example: "/menu/panel/ok" loses its leading slash and splits into "menu" and
			// "panel/ok". The rest is then resolved by the child container named menu.
			widgetPath = widgetPath.Trim();

			if(widgetPath.StartsWith("/"))
			{
				widgetPath = widgetPath.Substring(1);
			}
			
			if(!widgetPath.Contains("/"))
			{
				if(children.ContainsKey(widgetPath))
				{
					return children[widgetPath];
				}
				
				return null;
			}

			int firstIndex = widgetPath.IndexOf("/");
			string newPath = widgetPath.Substring(firstIndex + 1);
			widgetPath = widgetPath.Substring(0, firstIndex);

			if(children.ContainsKey(widgetPath))
			{
				Widget w = children[widgetPath];

				if(w is Container)
				{
					return ((Container)w).Get(newPath);
				}
				else if(w is Composite)
				{
					// Through a Composite, the segment after its name is treated as the inner
					// widget. With no further slash, it must equal the inner widget's name.
					// Otherwise that segment is skipped without comparison, and the rest of the
					// path is looked up in the inner widget when it is a Container.
					w = ((Composite)w).GetCompositeWidget();
					firstIndex = newPath.IndexOf("/");

					if(firstIndex > 0)
					{
						widgetPath = newPath.Substring(0, firstIndex);
						newPath = newPath.Substring(firstIndex + 1);

						if(w is Container)
						{
							return ((Container)w).Get(newPath);
						}
					}
					else if(w.GetName().Equals(newPath))
					{
						return w;
					}
				}
			}

			return null;
		}
		
		public virtual W Get<W>(string name) where W : Widget
		{
			Widget w = Get(name);
			
			if(w is W)
			{
				return (W)w;
			}
			
			return null;
		}
		
		public List<string> GetChildNames()
		{
			return new List<string>(childrenNames);
		}
		
		public IEnumerable<Widget> GetChildren()
		{
			return children.Values;
		}
		
		/// <summary>
		/// Envía un widget al frente del container, el widget que pasemos como
		/// parámetro debe existir como hijo del container, de lo contrario no
		/// se hace nada.
		/// </summary>
		public void BringToFront(Widget child)
		{
			if(!childrenNames.Contains(child.GetName()))
			{
				return;
			}

			childrenNames.Remove(child.GetName());
			childrenNames.Add(child.GetName());
		}

		/// <summary>
		/// Envía un widget al fondo del container, el widget que pasemos como
		/// parámetro debe existir como hijo del container, de lo contrario no
		/// se hace nada.
		/// </summary>
		public void SendToBack(Widget child)
		{
			if(!childrenNames.Contains(child.GetName()))
			{
				return;
			}

			childrenNames.Remove(child.GetName());
			childrenNames.Insert(0, child.GetName());
		}

		public override Vector2 GetPreferredSize()
		{
			// An explicit size comes first, then the current rectangle when both sides are
			// non-zero. Otherwise the size is derived from the children's positions plus their
			// preferred sizes and clamped at zero. Any positive rectangle side still replaces the
			// derived one.
			if(GetSize().x > 0 && GetSize().y > 0)
			{
				return GetSize();
			}
			
			Rect rect = GetRect();
			
			if(rect.width != 0 && rect.height != 0)
			{
				return new Vector2(rect.width, rect.height);
			}
			
			float x = float.NegativeInfinity, y = float.NegativeInfinity;

			foreach(Widget w in children.Values)
			{
				Rect widgetRect = w.GetRect();
				Vector2 preferredSize = w.GetPreferredSize();
				
				if(widgetRect.x + widgetRect.width > x)
				{
					x = widgetRect.x + preferredSize.x;
				}
				
				if(widgetRect.y + widgetRect.height > y)
				{
					y = widgetRect.y + preferredSize.y;
				}
			}
			
			if(x < 0)
			{
				x = 0;
			}

			if(y < 0)
			{
				y = 0;
			}

			if(rect.width > 0)
			{
				x = rect.width;
			}
			
			if(rect.height > 0)
			{
				y = rect.height;
			}

			return new Vector2(x, y);
		}
		
		public override Widget GetWidgetAtPosition(Vector2 position)
		{
			if(visibility != Visibility.Visible)
			{
				return null;
			}
			
			if(base.Contains(position))
			{
				// Children are tested from the topmost down. A hit on a widget with no handlers is
				// passed over so a widget below can answer. If none does, the base result for the
				// container itself is returned.
				for(int i = childrenNames.Count - 1 ; i >= 0 ; i--)
				{
					Widget child = children[childrenNames[i]];
					Widget widget = child.GetWidgetAtPosition(position);

					if(widget != null && !widget.HasHandlers())
					{
						continue;
					}

					if(widget != null)
					{
						return widget;
					}
				}
				
				return base.GetWidgetAtPosition(position);
			}
			
			return null;
		}
		
		public override void UpdateLanguage()
		{
			foreach(Widget w in children.Values)
			{
				w.UpdateLanguage();
			}
		}

		public override void InternalInvalidate()
		{
			base.InternalInvalidate();
			
			if(children != null)
			{
				foreach(Widget child in children.Values)
				{
					// A child anchored on two opposite sides has its size tied to this container,
					// so it gets a full invalidation. Other children only need their position
					// recomputed.
					if((child.GetAnchors().Left && child.GetAnchors().Right)
						|| (child.GetAnchors().Top && child.GetAnchors().Bottom))
					{
						child.Invalidate();
					}
					else
					{
						child.InvalidatePosition();
					}
				}
			}
		}
		
		protected virtual void DrawChildren()
		{
			for(int i = 0 ; i < childrenNames.Count ; i++)
			{
				Widget child = children[childrenNames[i]];
				child.Draw();
			}
		}
	}
}
