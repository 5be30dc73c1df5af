/// <summary>
/// Holds texture page names, indexed by each glyph's page number and stored without .png.
/// </summary>
public class BMPages {
    public string[] pageNames;
}
