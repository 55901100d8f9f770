/// <summary>
/// Names four sides: bottom, left, right and top.
/// </summary>
public enum LinePosition { Bottom, Left, Right, Top }
