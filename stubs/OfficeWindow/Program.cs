// Stand-in for the main window of Word and PowerPoint (the processes WINWORD and POWERPNT, whose window a note tab
// hosts). The Office stand-in (stubs/Office) starts it, copied beside Office.dll as WINWORD.exe and POWERPNT.exe, with
// the open document's name, once the program is visible and has a document open; Quit ends it. It shows that name.
using System.Windows.Forms;

static class Program
{
    static void Main(string[] args)
    {
        var form = new Form { Text = args[0] };
        form.Controls.Add(new Label { Text = args[0], Dock = DockStyle.Fill });
        Application.Run(form);
    }
}
