/*
 * Draws a right-angled connector between two tree items. In the editor, whenever inspector values
 * change, OnValidate computes polyline points from the chosen side of each endpoint's rect and
 * hands them to the UILineRenderer. At run time only Awake runs, so the points stored in the
 * editor are what the base item's show and hide animate. OnValidate also renames the object
 * Line_<from>_<to>, the prefix DecisionTreeController uses to leave connectors out of framing and
 * export bounds. Unless _customColor is set, it also copies a colour from the linked items.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Script for adding connecting lines to and from various decsion tree items.
/// Make sure to duplicate instances rather than structure with one for each connection for reordering and updating!
/// </summary>
[RequireComponent(typeof(UILineRenderer))]
public class DecisionTreeLine : DecisionTreeItem
{
	/// <summary>
	/// Endpoints are read through their anchoredPosition and rect, so the points are computed in
	/// their anchored space.
	/// </summary>
	[SerializeField]
	private RectTransform _from;
	[SerializeField]
	private LinePosition _fromPosition;
	[SerializeField]
	private Vector2 _fromOffset = Vector2.zero;
	[SerializeField]
	private RectTransform _to;
	[SerializeField]
	private LinePosition _toPosition = LinePosition.Top;
	[SerializeField]
	private Vector2 _toOffset = Vector2.zero;
	/// <summary>
	/// _minSeparation is how far detours run past the endpoints. _customEpsilon is the largest
	/// misalignment at which a Bottom/Top or Left/Right pair is still drawn as one straight
	/// segment.
	/// </summary>
	[SerializeField]
	private float _minSeparation = 40f;
	[SerializeField]
	private bool _customColor;
	[SerializeField]
	private float _customEpsilon = 4f;

	private UILineRenderer _lineRenderer;
	
	public override void Awake()
	{
		base.Awake();
		_lineRenderer = GetComponent<UILineRenderer>();
	}

	private void OnValidate()
	{
		// Nothing is computed until both endpoints are assigned.
		if (_from != null && _to != null)
		{
			_lineRenderer = GetComponent<UILineRenderer>();
			// The line is excluded from raycasts so that it does not take pointer input from the
			// items beneath it.
			_lineRenderer.raycastTarget = false;
			Vector2[] points = null;
			Vector2 start = Vector2.zero;
			Vector2 end = Vector2.zero;
			Vector2 offset = Vector2.zero;

			switch (_fromPosition)
			{
				case LinePosition.Bottom:
					// The start sits 1 unit inside the edge. For example, a _from at (0,100) with
					// height 60 gives (0,71) for Bottom.
					start = _from.anchoredPosition + Vector2.down * (_from.rect.height - 2) / 2;
					break;

				case LinePosition.Left:
					start = _from.anchoredPosition + Vector2.left * (_from.rect.width - 2) / 2;
					break;
				
				case LinePosition.Right:
					start = _from.anchoredPosition + Vector2.right * (_from.rect.width - 2) / 2;
					break;

				case LinePosition.Top:
					start = _from.anchoredPosition + Vector2.up * (_from.rect.height - 2) / 2;
					break;
			}
			
			switch (_toPosition)
			{
				case LinePosition.Bottom:
					// The end lies on the exact edge. With LineCaps on, offset later pushes the
					// last point outward by half the line thickness.
					end = _to.anchoredPosition + Vector2.down * _to.rect.height / 2;

					if (_lineRenderer.LineCaps)
					{
						offset = Vector2.down * _lineRenderer.LineThickness / 2;
					}
					break;

				case LinePosition.Left:
					end = _to.anchoredPosition + Vector2.left * _to.rect.width / 2;

					if (_lineRenderer.LineCaps)
					{
						offset = Vector2.left * _lineRenderer.LineThickness / 2;
					}
					break;

				case LinePosition.Right:
					end = _to.anchoredPosition + Vector2.right * _to.rect.width / 2;

					if (_lineRenderer.LineCaps)
					{
						offset = Vector2.right * _lineRenderer.LineThickness / 2;
					}
					break;

				case LinePosition.Top:
					end = _to.anchoredPosition + Vector2.up * _to.rect.height / 2;

					if (_lineRenderer.LineCaps)
					{
						offset = Vector2.up * _lineRenderer.LineThickness / 2;
					}
					break;
			}

			// Inspector offsets are added after the edge point is found, and the cap offset is
			// added only to the final point.
			start += _fromOffset;
			end += _toOffset;

			if (_fromPosition == LinePosition.Bottom && _toPosition == LinePosition.Bottom)
			{
				points = new Vector2[4];
				points[0] = start;
				// A Bottom-to-Bottom line passes _minSeparation below the lower of the two
				// endpoints in anchored space.
				points[1] = new Vector2(start.x, Mathf.Min(start.y, end.y) - _minSeparation);
				points[2] = new Vector2(end.x, Mathf.Min(start.y, end.y) - _minSeparation);
				points[3] = end + offset;
			}
			else if (_fromPosition == LinePosition.Bottom && (_toPosition == LinePosition.Left || _toPosition == LinePosition.Right) || (_fromPosition == LinePosition.Top && _toPosition == LinePosition.Left || _fromPosition == LinePosition.Top && _toPosition == LinePosition.Right))
			{
				points = new Vector2[3];
				points[0] = start;
				// One corner: vertical from the start, then horizontal into the side of _to.
				points[1] = new Vector2(start.x, end.y);
				points[2] = end + offset;
			}
			else if ((_fromPosition == LinePosition.Bottom && _toPosition == LinePosition.Top) || (_fromPosition == LinePosition.Top && _toPosition == LinePosition.Bottom))
			{
				if (Mathf.Abs(start.x - end.x) <= _customEpsilon)
				{
					points = new Vector2[2];
					points[0] = start;
					points[1] = end + offset;
				}
				else
				{
					points = new Vector2[4];
					points[0] = start;
					// When x differs by more than _customEpsilon, the line jogs sideways
					// _minSeparation short of the target edge. For example, start (0,71), end
					// (80,−70) and 40 give (0,71), (0,−30), (80,−30), (80,−70) plus the cap
					// offset.
					points[1] = new Vector2(start.x, end.y + (_fromPosition == LinePosition.Bottom ? 1f : -1f) * _minSeparation);
					points[2] = new Vector2(end.x, end.y + (_fromPosition == LinePosition.Bottom ? 1f : -1f) * _minSeparation);
					points[3] = end + offset;
				}
			}
			else if ((_fromPosition == LinePosition.Left && _toPosition == LinePosition.Bottom) || (_fromPosition == LinePosition.Left && _toPosition == LinePosition.Top) || (_fromPosition == LinePosition.Right && _toPosition == LinePosition.Bottom) || (_fromPosition == LinePosition.Right && _toPosition == LinePosition.Top))
			{
				points = new Vector2[3];
				points[0] = start;
				// One corner: horizontal from the start, then vertical into the top or bottom of
				// _to.
				points[1] = new Vector2(end.x, start.y);
				points[2] = end + offset;
			}
			else if (_fromPosition == LinePosition.Left && _toPosition == LinePosition.Left)
			{
				points = new Vector2[4];
				points[0] = start;
				// Loops _minSeparation to the left of whichever endpoint is further left.
				points[1] = new Vector2(Mathf.Min(start.x, end.x) - _minSeparation, start.y);
				points[2] = new Vector2(Mathf.Min(start.x, end.x) - _minSeparation, end.y);
				points[3] = end + offset;
			}
			else if ((_fromPosition == LinePosition.Left && _toPosition == LinePosition.Right) || (_fromPosition == LinePosition.Right && _toPosition == LinePosition.Left))
			{
				if (Mathf.Abs(start.y - end.y) <= _customEpsilon)
				{
					points = new Vector2[2];
					points[0] = start;
					points[1] = end + offset;
				}
				else
				{
					points = new Vector2[4];
					points[0] = start;
					// The vertical jog sits _minSeparation out from the start, on the side it
					// leaves from.
					points[1] = new Vector2(start.x + (_fromPosition == LinePosition.Right ? 1f : -1f) * _minSeparation, start.y);
					points[2] = new Vector2(start.x + (_fromPosition == LinePosition.Right ? 1f : -1f) * _minSeparation, end.y);
					points[3] = end + offset;
				}
			}
			else if (_fromPosition == LinePosition.Right && _toPosition == LinePosition.Right)
			{
				points = new Vector2[4];
				points[0] = start;
				// Loops _minSeparation to the right of whichever endpoint is further right.
				points[1] = new Vector2(Mathf.Max(start.x, end.x) + _minSeparation, start.y);
				points[2] = new Vector2(Mathf.Max(start.x, end.x) + _minSeparation, end.y);
				points[3] = end + offset;
			}
			else if (_fromPosition == LinePosition.Top && _toPosition == LinePosition.Top)
			{
				points = new Vector2[4];
				points[0] = start;
				// Loops _minSeparation above whichever endpoint is higher.
				points[1] = new Vector2(start.x, Mathf.Max(start.y, end.y) + _minSeparation);
				points[2] = new Vector2(end.x, Mathf.Max(start.y, end.y) + _minSeparation);
				points[3] = end + offset;
			}
			
			_lineRenderer.Points = points;

			// The "Line" prefix is what DecisionTreeController checks to exclude connectors from
			// bounds.
			gameObject.name = "Line_" + _from.gameObject.name + "_" + _to.gameObject.name;

			if (!_customColor)
			{
				// The colour comes from the first non-white Image among _from's Border child,
				// _to's Border child, _from, then _to. _to's own Image is used even if it is
				// white, and the colour is left unchanged only when that last lookup finds no
				// Image.
				var image = _from.Find("Border")?.GetComponent<Image>();

				if (image == null || image.color == Color.white)
				{
					image = _to.Find("Border")?.GetComponent<Image>();
				}

				if (image == null || image.color == Color.white)
				{
					image = _from.GetComponent<Image>();
				}

				if (image == null || image.color == Color.white)
				{
					image = _to.GetComponent<Image>();
				}

				if (image != null)
				{
					_lineRenderer.color = image.color;
				}
			}
		}
	}
}
