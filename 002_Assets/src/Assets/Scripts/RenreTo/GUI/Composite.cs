/*
 * Wraps one inner widget and passes on to it the anchor, offset, size, animation, language,
 * invalidation, touch and drawing requests made on the wrapper. Layout values are also kept in the
 * composite fields, so SetCompositeWidget can replay them onto a widget attached later; before
 * that, the setters only fill those fields. Hit tests and touch events reach the inner widget only
 * when the point lies inside it.
 */
using System;
using UnityEngine;
using RenreTo.Gestures;

namespace RenreTo.GUI
{
	/// <summary>
	/// Extensión de widget básico, que encapsula otro widget al que 
	/// transmite los ofsets, anclas y dimensiones que se setean en él
	/// </summary>
	public class Composite : Widget
	{
		/// <summary>
		/// The wrapped widget. It can be null, and then drawing, hit testing and touch forwarding
		/// do nothing.
		/// </summary>
		private Widget compositeWidget;
		
		/// <summary>
		/// Layout values last set on the composite. Each stays null until its setter is first
		/// called, and SetCompositeWidget applies only the ones that are not null.
		/// </summary>
		private Anchors compositeAnchors;
		private Offsets compositeOffsets;
		private Measure compositeWidth, compositeHeight;
		
		public Composite(string name) : base(name)
		{
			compositeWidget = null;
			// These assignments go to the inherited fields, not the composite ones. The wrapper
			// itself keeps all four anchors and zero offsets, while the overrides below affect
			// only the inner widget.
			anchors = new Anchors(true,true,true,true);
			offsets = new Offsets(0,0,0,0);
			
			Invalidate();
		}
		
		public override void Destroy()
		{
			base.Destroy();
			
			// The inner widget is destroyed with the wrapper and the reference is dropped.
			if(compositeWidget != null)
			{
				compositeWidget.Destroy();
			}
			
			compositeWidget = null;
		}

		/// <summary>
		/// Retorna el widget compuesto
		/// </summary>
		public Widget GetCompositeWidget()
		{
			return compositeWidget;
		}

		/// <summary>
		/// Setea el widget compuesto
		/// </summary>
		public void SetCompositeWidget(Widget widget)
		{
			// Replacing the widget does not destroy the previous one. The new one is parented to
			// the composite and then given any stored anchors, offsets and sizes.
			compositeWidget = widget;
			
			if(compositeWidget != null)
			{
				compositeWidget.SetParent(this);
				
				if(compositeAnchors != null)
				{
					compositeWidget.SetAnchors(compositeAnchors);
				}
				
				if(compositeOffsets != null)
				{
					compositeWidget.SetOffsets(compositeOffsets);
				}
				
				if(compositeWidth != null)
				{
					compositeWidget.SetWidth(compositeWidth);
				}
				
				if(compositeHeight != null)
				{
					compositeWidget.SetHeight(compositeHeight);
				}
			}
		}
		
		// Implementación de Widget. Para faciltar su lectura se omiten los
		// comentarios que ya están en widget.

		public override void SetAnchors(Anchors anchors)
		{
			compositeAnchors = anchors;

			if(compositeWidget != null)
			{
				compositeWidget.SetAnchors(anchors);
			}
		}

		public override void SetAllAnchors(bool b)
		{
			// Replaces the stored anchors as a whole. For example, false turns all four off.
			SetAnchors(new Anchors(b,b,b,b));
		}

		public override void SetTopAnchor(bool topAnchor)
		{
			// A single-side setter with nothing stored starts from all anchors off. So
			// SetTopAnchor(true) alone later replays anchors with only the top side set.
			if(compositeAnchors == null)
			{
				compositeAnchors = new Anchors(false,false,false,false);
			}

			compositeAnchors.Top = topAnchor;

			if(compositeWidget != null)
			{
				compositeWidget.SetTopAnchor(topAnchor);
			}
		}

		public override void SetLeftAnchor(bool leftAnchor)
		{
			if(compositeAnchors == null)
			{
				compositeAnchors = new Anchors(false,false,false,false);
			}

			compositeAnchors.Left = leftAnchor;

			if(compositeWidget != null)
			{
				compositeWidget.SetLeftAnchor(leftAnchor);
			}
		}

		public override void SetBottomAnchor(bool bottomAnchor)
		{
			if(compositeAnchors == null)
			{
				compositeAnchors = new Anchors(false,false,false,false);
			}
			
			compositeAnchors.Bottom = bottomAnchor;
			
			if(compositeWidget != null)
			{
				compositeWidget.SetBottomAnchor(bottomAnchor);
			}
		}

		public override void SetRightAnchor(bool rightAnchor)
		{
			if(compositeAnchors == null)
			{
				compositeAnchors = new Anchors(false,false,false,false);
			}

			compositeAnchors.Right = rightAnchor;

			if(compositeWidget != null)
			{
				compositeWidget.SetRightAnchor(rightAnchor);
			}
		}

		public override void SetOffsets(Offsets offsets)
		{
			compositeOffsets = offsets;

			if(compositeWidget != null)
			{
				compositeWidget.SetOffsets(offsets);
			}
		}

		public override void SetAllOffsets(Measure o)
		{
			SetOffsets(new Offsets(o, o, o, o));
		}

		public override void SetAllOffsets(string o)
		{
			// The string is parsed once, and the same Measure is set on all four sides.
			SetAllOffsets(Measure.Parse(o));
		}

		public override void SetTopOffset(string topOffset)
		{
			// When one side is set before any offsets exist, the stored offsets start at zero on
			// every side. The string is parsed here for storage, while the inner widget receives
			// the original string and parses it itself.
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}
			compositeOffsets.Top = Measure.Parse(topOffset);

			if(compositeWidget != null)
			{
				compositeWidget.SetTopOffset(topOffset);
			}
		}

		public override void SetTopOffset(Measure topOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}

			compositeOffsets.Top = topOffset;

			if(compositeWidget != null)
			{
				compositeWidget.SetTopOffset(topOffset);
			}
		}

		public override void SetTopOffset(float topOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}

			// A float offset is stored as a pixel Measure, so 12 becomes 12 pixels. The inner
			// widget is given the raw float.
			compositeOffsets.Top = new Measure(topOffset, MeasureUnit.Pixels);

			if(compositeWidget != null)
			{
				compositeWidget.SetTopOffset(topOffset);
			}
		}

		public override void SetLeftOffset(string leftOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}
			
			compositeOffsets.Left = Measure.Parse(leftOffset);
			
			if(compositeWidget != null)
			{
				compositeWidget.SetLeftOffset(leftOffset);
			}
		}

		public override void SetLeftOffset(Measure leftOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}
			compositeOffsets.Left = leftOffset;

			if(compositeWidget != null)
			{
				compositeWidget.SetLeftOffset(leftOffset);
			}
		}

		public override void SetLeftOffset(float leftOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}
			compositeOffsets.Left = new Measure((float)leftOffset, MeasureUnit.Pixels);

			if(compositeWidget != null)
			{
				compositeWidget.SetLeftOffset(leftOffset);
			}
		}

		public override void SetBottomOffset(string bottomOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}

			compositeOffsets.Bottom = Measure.Parse(bottomOffset);

			if(compositeWidget != null)
			{
				compositeWidget.SetBottomOffset(bottomOffset);
			}
		}

		public override void SetBottomOffset(Measure bottomOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}
			compositeOffsets.Bottom = bottomOffset;

			if(compositeWidget != null)
			{
				compositeWidget.SetBottomOffset(bottomOffset);
			}
		}

		public override void SetBottomOffset(float bottomOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}
			compositeOffsets.Bottom = new Measure((float)bottomOffset, MeasureUnit.Pixels);

			if(compositeWidget != null)
			{
				compositeWidget.SetBottomOffset(bottomOffset);
			}
		}

		public override void SetRightOffset(string rightOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}
			compositeOffsets.Right = Measure.Parse(rightOffset);

			if(compositeWidget != null)
			{
				compositeWidget.SetRightOffset(rightOffset);
			}
		}

		public override void SetRightOffset(Measure rightOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}

			compositeOffsets.Right = rightOffset;

			if(compositeWidget != null)
			{
				compositeWidget.SetRightOffset(rightOffset);
			}
		}

		public override void SetRightOffset(float rightOffset)
		{
			if(compositeOffsets == null)
			{
				compositeOffsets = new Offsets(0, 0, 0, 0);
			}

			compositeOffsets.Right = new Measure((float)rightOffset, MeasureUnit.Pixels);

			if(compositeWidget != null)
			{
				compositeWidget.SetRightOffset(rightOffset);
			}
		}

		public override void SetWidth(Measure measure)
		{
			compositeWidth = measure;

			if(compositeWidget != null)
			{
				compositeWidget.SetWidth(measure);
			}
		}

		public override void SetWidth(float width)
		{
			// The float and string forms convert to a Measure and reuse the Measure overload, so
			// the value is stored and forwarded in one place.
			SetWidth(new Measure((float)width, MeasureUnit.Pixels));
		}

		public override void SetWidth(string width)
		{
			SetWidth(Measure.Parse(width));
		}

		public override void SetHeight(Measure measure)
		{
			compositeHeight = measure;

			if(compositeWidget != null)
			{
				compositeWidget.SetHeight(measure);
			}
		}

		public override void SetHeight(float height)
		{
			SetHeight(new Measure((float)height, MeasureUnit.Pixels));
		}

		public override void SetHeight(string height)
		{
			SetHeight(Measure.Parse(height));
		}

		public override void SetSize(Measure width, Measure height)
		{
			// Both dimensions are stored before forwarding, so a widget attached later gets the
			// same pair.
			compositeWidth = width;
			compositeHeight = height;

			if(compositeWidget != null)
			{
				compositeWidget.SetSize(width, height);
			}
		}

		public override void SetSize(float width, float height)
		{
			SetSize(new Measure((float)width, MeasureUnit.Pixels), new Measure((float)height, MeasureUnit.Pixels));
		}

		public override void SetSize(string width, string height)
		{
			SetSize(Measure.Parse(width), Measure.Parse(height));
		}
		
		public override void SetWidgetAnimation(WidgetAnimation animation, Action animationCallback = null)
		{
			// The animation is only forwarded, not stored, so it affects only a widget that is
			// already in place.
			if(compositeWidget != null)
			{
				compositeWidget.SetWidgetAnimation(animation, animationCallback);
			}
		}

		public override Vector2 GetPreferredSize()
		{
			// An empty composite reports zero size. Otherwise, the inner widget's preferred size
			// is returned unchanged.
			return compositeWidget == null ? Vector2.zero : compositeWidget.GetPreferredSize();
		}

		public override Widget GetWidgetAtPosition(Vector2 position)
		{
			// The wrapper and the inner widget must both be visible, and the point must lie inside
			// the inner widget. The wrapper never returns itself, so a miss gives null.
			if(compositeWidget != null && GetVisibility() == Visibility.Visible &&
				compositeWidget.GetVisibility() == Visibility.Visible && compositeWidget.Contains(position))
			{
				return compositeWidget.GetWidgetAtPosition(position);
			}
			
			return null;
		}
		
		public override void UpdateLanguage()
		{
			if(compositeWidget != null)
			{
				compositeWidget.UpdateLanguage();
			}
		}

		public override void InternalInvalidate()
		{
			// The wrapper is recomputed first. The inner widget, which is parented to it, is
			// invalidated afterwards, against the wrapper's new state.
			base.InternalInvalidate();
			
			if(compositeWidget != null)
			{
				compositeWidget.Invalidate();
			}
		}

		public override void PerformTouchBegan(TouchBeganEvent e)
		{
			// Each gesture is forwarded only when its touch position falls inside the inner
			// widget. Touches elsewhere in the wrapper are dropped.
			if(compositeWidget != null && compositeWidget.Contains(e.Touch.Position))
			{
				compositeWidget.PerformTouchBegan(e);
			}
		}

		public override void PerformTouchEnded(TouchEndedEvent e)
		{
			if(compositeWidget != null && compositeWidget.Contains(e.Touch.Position))
			{
				compositeWidget.PerformTouchEnded(e);
			}
		}

		public override void PerformTap(TapEvent e)
		{
			if(compositeWidget != null && compositeWidget.Contains(e.Touch.Position))
			{
				compositeWidget.PerformTap(e);
			}
		}

		public override void PerformDrag(DragEvent e)
		{
			if(compositeWidget != null && compositeWidget.Contains(e.Touch.Position))
			{
				compositeWidget.PerformDrag(e);
			}
		}

		public override void PerformPinch(PinchEvent e)
		{
			if(compositeWidget != null && compositeWidget.Contains(e.Touch.Position))
			{
				compositeWidget.PerformPinch(e);
			}
		}

		public override void PerformRotate(RotateEvent e)
		{
			if(compositeWidget != null && compositeWidget.Contains(e.Touch.Position))
			{
				compositeWidget.PerformRotate(e);
			}
		}

		public override void PerformPattern(PatternEvent e)
		{
			if(compositeWidget != null && compositeWidget.Contains(e.Touch.Position))
			{
				compositeWidget.PerformPattern(e);
			}
		}
		
		protected override void DrawWidget()
		{
			// Drawing is handed over entirely; the wrapper draws nothing of its own.
			if(compositeWidget != null)
			{
				compositeWidget.Draw();
			}
		}
	}
}
