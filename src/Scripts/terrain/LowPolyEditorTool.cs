/// <summary>
/// The tool selected: none, raise, lower or copy height.
/// </summary>
public enum LowPolyEditorTool
{
    NONE,
    RAISE,
    LOWER,
    COPY_HEIGHT
}
