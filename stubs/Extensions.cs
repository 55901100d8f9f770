// Stand-in for UnityEngine.UI.Extensions AccordionElement and UILineRenderer (Unity UI Extensions package): no animation, nothing drawn;
// an element that is off folds at once to its header.
namespace UnityEngine.UI.Extensions
{
    public class AccordionElement : Toggle
    {
        // The part below the header, which the element's mask clips while it is off.
        [SerializeField] private Transform _content;

        public bool Folds(Transform child) => !isOn && child == _content;
    }

    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] _points = new Vector2[0];
        [SerializeField] private bool _lineCaps;
        [SerializeField] private float _lineThickness = 2;

        public Vector2[] Points { get { return _points; } set { _points = value; } }
        public bool LineCaps { get { return _lineCaps; } set { _lineCaps = value; } }
        public float LineThickness { get { return _lineThickness; } set { _lineThickness = value; } }
    }
}
