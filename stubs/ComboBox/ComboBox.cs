// Stand-in for the editor's ComboBox GUI helper (not shipped): only the focus flag the editor reads and clears.
public class ComboBox
{
    public static bool IsFocusBlock { get; set; }
}
