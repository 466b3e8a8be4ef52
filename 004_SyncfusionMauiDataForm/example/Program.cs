// Example of part 004: a data form over a small object, run headless (a measure generates it).
using System.ComponentModel.DataAnnotations;
using Syncfusion.Maui.DataForm;

// Setting the Age text directly raises no Unfocused event, so the text editor's own
// validate-and-commit handler does not run. The typed value is checked only through the Validate
// calls below.
var member = new Member { Name = "Kim", Age = 30, Newsletter = true, Level = Level.Basic };
var editors = new EditorList();
var form = new SfDataForm { DataObject = member, ItemManager = editors };
form.ValidateForm += (sender, e) =>
{
    // The handler prints one line for each entry of e.ErrorMessage, using the entry's Key and
    // Value.
    foreach (var error in e.ErrorMessage)
    {
        Console.WriteLine($"  error {error.Key}: {error.Value}");
    }
};
form.Measure(400, 600);

foreach (var name in new[] { "Name", "Age", "Newsletter", "Level" })
{
    var item = form.GetDataFormItem(name);
    // Every name in the array needs an entry in editors.Views, which
    // EditorList.InitializeDataEditor fills. A field that got no editor makes this dictionary
    // lookup throw KeyNotFoundException.
    Console.WriteLine($"{item.LabelText,-10} {item.EditorType,-8} {editors.Views[name].GetType().Name}");
}

((Entry)editors.Views["Age"]).Text = "abc";
Console.WriteLine($"Age 'abc' valid: {form.Validate()}");
((Entry)editors.Views["Age"]).Text = "41";
((Picker)editors.Views["Level"]).SelectedItem = Level.Gold;
((Switch)editors.Views["Newsletter"]).IsToggled = false;
Console.WriteLine($"Age '41' valid: {form.Validate()}");
form.Commit();
Console.WriteLine($"Committed: {member}");

enum Level { Basic, Gold }

class Member
{
    [Required]
    public string Name { get; set; }

    [Range(0, 120)]
    public int Age { get; set; }

    [Display(Name = "News")]
    public bool Newsletter { get; set; }

    public Level Level { get; set; }

    /// <summary>
    /// The committed line prints through this override, so it shows whether the edits reached the
    /// member object.
    /// </summary>
    public override string ToString() => $"{Name}, {Age}, newsletter {Newsletter}, {Level}";
}

/// <summary>Collects each editor view the form creates, by field name.</summary>
class EditorList : DataFormItemManager
{
    public Dictionary<string, View> Views { get; } = new();

    /// <summary>
    /// The indexer assignment replaces any view already stored under the same field name instead of
    /// throwing, so the latest editor for a field wins.
    /// </summary>
    public override void InitializeDataEditor(DataFormItem dataFormItem, View editor) => Views[dataFormItem.FieldName] = editor;
}
