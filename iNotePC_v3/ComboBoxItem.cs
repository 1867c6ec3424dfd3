/// <summary>
/// Name/value pair bound as a combo box entry, plus a disabled flag.
/// </summary>
public class ComboBoxItem
{
    public string name { get; set; }
    public string value { get; set; }
    public bool IsDisabled { get; set; }
}
