/*
 * Name/value pair bound as an entry in the settings combo boxes.
 */
using System.Windows;

public class ComboBoxItem
{
    public string name { get; set; }
    public string value { get; set; }
}
