/*
 * Tests SfDataForm against small model classes whose data annotation and DataForm attributes
 * decide which items are generated, along with their labels, validation, layout and value
 * conversion. Show builds a form and runs the optional setup (registrations, events, manual items,
 * item manager, layout settings) before DataObject is set. It then measures at 400 by 800, so
 * items and editor views exist. Editor and Layout reach the views the form built. ValueStore holds
 * values for hand-added items, and StepperEditor is a custom editor. Each test changes editor
 * views, calls Commit or Validate, and checks the model or item state.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.DataForm;
using Xunit;

namespace DataForm.Tests
{
    /// <summary>
    /// Declaration order matters: a radio group shows one button per value, so Gold is button index
    /// 1 in RegisteredEditorsReplaceTheDefaults.
    /// </summary>
    public enum Level { Basic, Gold, Platinum }

    public class Address
    {
        public string City { get; set; }
    }

    public class Person
    {
        /// <summary>
        /// The Display name becomes the item's LabelText and appears in the Required message, "The
        /// Full name field is required.", when the text is emptied.
        /// </summary>
        [Display(Name = "Full name"), Required]
        public string Name { get; set; }

        /// <summary>
        /// With this range, entering "200" fails validation and Commit keeps the old 30.
        /// </summary>
        [Range(0, 120)]
        public int Age { get; set; }

        public bool Member { get; set; }

        public Level Level { get; set; }

        [Display(GroupName = "Contact")]
        public string Email { get; set; }

        [Display(GroupName = "Contact")]
        public string Phone { get; set; }

        /// <summary>
        /// A get-only property still gets an item, but its Entry is disabled.
        /// </summary>
        public string Id { get; } = "P-1";

        /// <summary>
        /// AutoGenerateField false keeps the property out of generation, so
        /// GetDataFormItem("Secret") returns null.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Secret { get; set; }

        /// <summary>
        /// Address and Tags are not among the generated names; the tests reach them only through
        /// the paths "Address.City" and "Tags[1]".
        /// </summary>
        public Address Address { get; set; } = new Address();

        public List<string> Tags { get; set; } = new List<string> { "a", "b" };

        /// <summary>
        /// Hidden from generation, yet an item named "Codes[0]" still reads and writes the array
        /// element.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string[] Codes { get; set; } = { "x", "y" };
    }

    /// <summary>Stores the values as text "yes"/"no" while the editor shows a switch.</summary>
    public class YesNoConverter : IValueConverter
    {
        /// <summary>
        /// Any stored text other than "yes", null included, shows as a switch that is off.
        /// ConvertBack casts to bool, so it expects the switch's value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (string)value == "yes";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? "yes" : "no";
    }

    public class Booking
    {
        /// <summary>
        /// With a Switch registered for Paid, toggling it writes "yes" straight away, without
        /// Commit.
        /// </summary>
        [DataFormValueConverter(typeof(YesNoConverter))]
        public string Paid { get; set; } = "no";

        /// <summary>
        /// The bounds are written day first, matching DisplayFormat. A date in 2025 falls outside
        /// them and gives "The field Day is invalid."
        /// </summary>
        [DataFormDateRange(MinimumDate = "01/01/2024", MaximumDate = "31/12/2024", DisplayFormat = "dd/MM/yyyy")]
        public DateTime Day { get; set; } = new DateTime(2024, 5, 1);

        /// <summary>
        /// Each of these three settings is read back from the generated item in
        /// ModelAttributesShapeTheItems.
        /// </summary>
        [DataFormDisplayOptions(ShowLabel = false, ColumnSpan = 2, ValidMessage = "Looks good")]
        public string Note { get; set; }
    }

    public class Country
    {
        public string Code { get; set; }

        public string Title { get; set; }
    }

    public class Trip
    {
        /// <summary>
        /// Set up as a picker or radio group whose DisplayMemberPath is Title. The editor shows the
        /// title, but the Country object is what gets committed.
        /// </summary>
        public Country Country { get; set; }

        /// <summary>
        /// Being nullable, empty text is valid here and commits null.
        /// </summary>
        public int? Seats { get; set; }
    }

    /// <summary>Holds manual item values by field name, and lists the editors the form creates.</summary>
    class ValueStore : DataFormItemManager
    {
        /// <summary>
        /// Keyed by FieldName; a name with no entry gives null through GetValueOrDefault.
        /// </summary>
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Holds the last editor created for each field name, including editors for items added
        /// after the form was shown.
        /// </summary>
        public Dictionary<string, View> Editors { get; } = new Dictionary<string, View>();

        public override object GetValue(DataFormItem dataFormItem) => Values.GetValueOrDefault(dataFormItem.FieldName);

        public override void SetValue(DataFormItem dataFormItem, object value) => Values[dataFormItem.FieldName] = value;

        public override void InitializeDataEditor(DataFormItem dataFormItem, View editor) => Editors[dataFormItem.FieldName] = editor;
    }

    /// <summary>A custom editor: a Stepper for an int.</summary>
    class StepperEditor : IDataFormEditor
    {
        /// <summary>
        /// Maximum 10 keeps the default Stepper minimum of 0, so the 7 set in the test lies inside
        /// the range.
        /// </summary>
        public View CreateEditorView(DataFormItem dataFormItem) => new Stepper { Maximum = 10 };

        /// <summary>
        /// Unboxes the value as int, which suits Age; a value of another type would throw
        /// InvalidCastException.
        /// </summary>
        public void UpdateEditorView(DataFormItem dataFormItem, View view) => ((Stepper)view).Value = (int)dataFormItem.GetValue();

        /// <summary>
        /// A Stepper at 0 counts as invalid.
        /// </summary>
        public bool ValidateValue(DataFormItem dataFormItem, View view) => ((Stepper)view).Value > 0;

        /// <summary>
        /// The Stepper's double is truncated to int, so 7.0 commits as 7.
        /// </summary>
        public void CommitValue(DataFormItem dataFormItem, View view) => dataFormItem.SetValue((int)((Stepper)view).Value);
    }

    public class DataFormTests
    {
        static SfDataForm Show(object data, Action<SfDataForm> setup = null)
        {
            var form = new SfDataForm();
            // Setup runs before DataObject is set and before Measure, so registrations, handlers
            // and manual items are in place when the form builds its items.
            setup?.Invoke(form);
            form.DataObject = data;
            // The label and editor width tests use this same 400 width.
            form.Measure(400, 800);
            return form;
        }

        /// <summary>
        /// This is a hard cast: a field with no item throws NullReferenceException, and an editor
        /// of another type throws InvalidCastException.
        /// </summary>
        static T Editor<T>(SfDataForm form, string name) where T : View => (T)form.GetDataFormItem(name).DataFormEditorView;

        /// <summary>
        /// The form's first child is a ScrollView whose Content is the DataFormLayout holding the
        /// item and group views.
        /// </summary>
        static DataFormLayout Layout(SfDataForm form) => (DataFormLayout)((ScrollView)form.Children[0]).Content;

        [Fact]
        public void GeneratesAnEditorPerProperty()
        {
            var form = Show(new Person { Name = "Kim", Age = 30, Member = true, Level = Level.Gold });

            var names = DataFormItemHelper.GetDataFormItems(form).Select(item => item.FieldName).ToList();
            // Items follow declaration order and leave out Secret, Codes, Address and Tags. Enum,
            // bool and int each get their own editor kind.
            Assert.Equal(new[] { "Name", "Age", "Member", "Level", "Email", "Phone", "Id" }, names);
            Assert.Equal("Full name", form.GetDataFormItem("Name").LabelText);
            Assert.Equal("Kim", Editor<Entry>(form, "Name").Text);
            Assert.Equal("30", Editor<Entry>(form, "Age").Text);
            Assert.True(Editor<Switch>(form, "Member").IsToggled);
            Assert.Equal(Level.Gold, Editor<Picker>(form, "Level").SelectedItem);
            Assert.False(Editor<Entry>(form, "Id").IsEnabled);
            // The one extra child matches the single group, Contact, whose header view is also a
            // layout child (as GroupsCollapseAndExpand shows).
            Assert.Equal(names.Count + 1, Layout(form).Children.Count);
        }

        [Fact]
        public void ManualItemsKeepTheirValuesInTheItemManager()
        {
            var store = new ValueStore();
            store.Values["Nick"] = "zed";
            // With no DataObject, manual items get and set their values through the ValueStore.
            var form = Show(null, form =>
            {
                form.AutoGenerateItems = false;
                form.ItemManager = store;
                form.Items.Add(new DataFormTextItem { FieldName = "Nick", LabelText = "Nickname" });
            });

            // The editor was filled from store.Values through GetValue. Commit then writes the
            // typed text back through SetValue.
            Assert.Equal("zed", ((Entry)store.Editors["Nick"]).Text);
            ((Entry)store.Editors["Nick"]).Text = "amy";
            form.Commit();
            Assert.Equal("amy", store.Values["Nick"]);

            form.Items.Add(new DataFormSwitchItem { FieldName = "Ready" });
            // An item added after the form was shown still gets its editor created and registered
            // through InitializeDataEditor.
            Assert.IsType<Switch>(store.Editors["Ready"]);
            // Two items and no groups give exactly two layout children.
            Assert.Equal(2, Layout(form).Children.Count);
        }

        [Fact]
        public void RegisteredEditorsReplaceTheDefaults()
        {
            var person = new Person { Level = Level.Gold, Age = 3 };
            var form = Show(person, form =>
            {
                // A registration by field name, by type and with a custom editor can all be
                // combined. Because the string type is registered as Password, every string
                // property gets a password Entry, Name included.
                form.RegisterEditor("Level", DataFormEditorType.RadioGroup);
                form.RegisterEditor(typeof(string), DataFormEditorType.Password);
                form.RegisterEditor("Age", new StepperEditor());
            });

            var radios = Editor<VerticalStackLayout>(form, "Level").Children.Cast<RadioButton>().ToList();
            Assert.Equal(3, radios.Count);
            // Button 1 is checked because Gold is the second Level value.
            Assert.True(radios[1].IsChecked);
            Assert.True(Editor<Entry>(form, "Email").IsPassword);

            radios[2].IsChecked = true;
            // Checking a radio writes the value to the model at once. The Stepper value, by
            // contrast, only reaches Age through Commit.
            Assert.Equal(Level.Platinum, person.Level);
            Editor<Stepper>(form, "Age").Value = 7;
            form.Commit();
            Assert.Equal(7, person.Age);
        }

        [Fact]
        public void ValidateRaisesItsEventsAndTheHandlerDecides()
        {
            var form = Show(new Person { Name = "Kim" });
            var checkedProperties = new List<string>();
            form.ValidateProperty += (sender, e) =>
            {
                checkedProperties.Add(e.PropertyName);
                // A null value counts as empty text. Email is null in this Person, so it fails the
                // first Validate.
                if (e.PropertyName == "Email" && !((string)e.NewValue ?? string.Empty).Contains('@'))
                {
                    e.IsValid = false;
                    e.ErrorMessage = "Email needs an @";
                }
            };
            DataFormValidateFormEventArgs formArgs = null;
            form.ValidateForm += (sender, e) => formArgs = e;

            // Validate runs the handler for every property, including Name. Only Email is invalid:
            // Name is set and Age 0 lies in 0..120, so ErrorMessage has one entry.
            Assert.False(form.Validate());
            Assert.Contains("Name", checkedProperties);
            Assert.Equal("Email needs an @", formArgs.ErrorMessage["Email"]);
            Assert.Single(formArgs.ErrorMessage);

            Editor<Entry>(form, "Email").Text = "kim@example.org";
            // Passing a list checks only Email. The item's NewValue already holds the typed text
            // before any Commit.
            Assert.True(form.Validate(new List<string> { "Email" }));
            Assert.Equal("kim@example.org", form.GetDataFormItem("Email").NewValue);
        }

        [Fact]
        public void CommitWritesConvertedValues()
        {
            var person = new Person { Name = "Kim", Age = 30 };
            var form = Show(person);

            // The text "41" is converted to int on Commit, and the selected enum value is written
            // as is.
            Editor<Entry>(form, "Age").Text = "41";
            Editor<Picker>(form, "Level").SelectedItem = Level.Platinum;
            form.Commit();

            Assert.Equal(41, person.Age);
            Assert.Equal(Level.Platinum, person.Level);
        }

        [Fact]
        public void UpdateEditorReloadsTheValue()
        {
            var person = new Person { Name = "Kim" };
            var form = Show(person);

            person.Name = "Lee";
            // Person raises no change events, so the editor keeps the old text until UpdateEditor
            // reloads it from the model.
            Assert.Equal("Kim", Editor<Entry>(form, "Name").Text);
            form.UpdateEditor("Name");
            Assert.Equal("Lee", Editor<Entry>(form, "Name").Text);
        }

        [Fact]
        public void FindsItemsAndGroupsByName()
        {
            var form = Show(new Person());

            var group = form.GetDataFormGroupItem("Contact");
            Assert.Equal(new[] { "Email", "Phone" }, group.Items.Select(item => item.FieldName));
            // The group holds the same item instances that lookup by name returns.
            Assert.Same(group.Items[1], form.GetDataFormItem("Phone"));
            Assert.Null(form.GetDataFormItem("Secret"));
            Assert.Null(form.GetDataFormGroupItem("Nope"));
        }

        [Fact]
        public void GenerateEventChangesAndSkipsItems()
        {
            var form = Show(new Person(), form => form.GenerateDataFormItem += (sender, e) =>
            {
                // Cancel is set for every item, but it is true only for Phone.
                e.Cancel = e.DataFormItem.FieldName == "Phone";
                if (e.DataFormItem.FieldName == "Email")
                {
                    e.DataFormItem.LabelText = "Mail";
                }
            });

            Assert.Null(form.GetDataFormItem("Phone"));
            Assert.Equal("Mail", form.GetDataFormItem("Email").LabelText);
            // Cancelling Phone leaves the Contact group with only Email.
            Assert.Single(form.GetDataFormGroupItem("Contact").Items);
        }

        [Fact]
        public void GroupsCollapseAndExpand()
        {
            var form = Show(new Person());
            var group = form.GetDataFormGroupItem("Contact");
            var email = form.GetDataFormItem("Email");
            var children = Layout(form).Children;
            Assert.Contains(children, child => (child as DataFormItemView)?.DataFormItem == email);

            ((IDataFormItemInfo)form).ExpandCollapseGroup(group);
            // ExpandCollapseGroup is reached through the explicit IDataFormItemInfo interface, and
            // each call toggles IsExpanded.
            Assert.False(group.IsExpanded);
            // Collapsing removes the group's item views from the layout but keeps its header view.
            Assert.DoesNotContain(children, child => (child as DataFormItemView)?.DataFormItem == email);
            Assert.Contains(group.HeaderView, children);

            ((IDataFormItemInfo)form).ExpandCollapseGroup(group);
            Assert.Contains(children, child => (child as DataFormItemView)?.DataFormItem == email);
        }

        [Fact]
        public void ColumnsSpansAndRowOrderPlaceTheItems()
        {
            var form = Show(null, form =>
            {
                form.ColumnCount = 2;
                form.AutoGenerateItems = false;
                form.ItemManager = new ValueStore();
                form.Items.Add(new DataFormTextItem { FieldName = "A" });
                form.Items.Add(new DataFormTextItem { FieldName = "B", ColumnSpan = 2 });
                form.Items.Add(new DataFormTextItem { FieldName = "C" });
                form.Items.Add(new DataFormTextItem { FieldName = "D", RowOrder = 0 });
            });

            (int, int) Cell(string name) => (form.GetDataFormItem(name).RowIndex, form.GetDataFormItem(name).ColumnIndex);
            // With two columns, D (RowOrder 0) is placed first at row 0, column 0, and A fills row
            // 0, column 1. B spans both columns, so it takes the whole of row 1, and C starts row
            // 2 at column 0.
            Assert.Equal((0, 0), Cell("D"));
            Assert.Equal((0, 1), Cell("A"));
            Assert.Equal((1, 0), Cell("B"));
            Assert.Equal((2, 0), Cell("C"));
            // Column 2 starts at twice the offset of column 1, to three decimal places, so the
            // columns are of equal width.
            Assert.Equal(DataFormViewHelper.GetArrangeStartPosition(form, 1) * 2, DataFormViewHelper.GetArrangeStartPosition(form, 2), 3);
        }

        [Fact]
        public void LabelWidthFollowsTheLayoutSettings()
        {
            var form = Show(new Person(), form => form.DefaultLayoutSettings = new DataFormDefaultLayoutSettings { LabelWidth = 100, EditorWidth = new DataFormItemLength(1, DataFormItemLengthUnitType.Star) });
            var item = form.GetDataFormItem("Name");

            // The label takes its absolute 100 of the 400, and the star editor gets the remaining
            // 300. With the label on top, the editor gets the full 400.
            Assert.Equal(100, DataFormViewHelper.GetActualLabelWidth(item, 400, DataFormLabelPosition.Left));
            Assert.Equal(300, DataFormViewHelper.GetActualEditorWidth(item, 400, DataFormLabelPosition.Left));
            Assert.Equal(400, DataFormViewHelper.GetActualEditorWidth(item, 400, DataFormLabelPosition.Top));
        }

        [Fact]
        public void ItemLengthConverterReadsAbsoluteAndStar()
        {
            var converter = new DataFormItemLengthConverter();

            // Plain numbers become absolute lengths, and a trailing star gives a star length after
            // the spaces are trimmed. Text it cannot read gives null instead of throwing, and
            // ConvertTo writes "1.5*" in invariant form.
            Assert.Equal(new DataFormItemLength(120), converter.ConvertFrom(null, CultureInfo.InvariantCulture, "120"));
            Assert.Equal(new DataFormItemLength(2, DataFormItemLengthUnitType.Star), converter.ConvertFrom(null, CultureInfo.InvariantCulture, " 2* "));
            Assert.Null(converter.ConvertFrom(null, CultureInfo.InvariantCulture, "wide"));
            Assert.Equal("1.5*", converter.ConvertTo(null, CultureInfo.InvariantCulture, new DataFormItemLength(1.5, DataFormItemLengthUnitType.Star), typeof(string)));
            Assert.False(converter.CanConvertTo(null, typeof(int)));
        }

        [Fact]
        public void ModelAttributesShapeTheItems()
        {
            var booking = new Booking();
            var form = Show(booking, form => form.RegisterEditor("Paid", DataFormEditorType.Switch));

            var note = form.GetDataFormItem("Note");
            Assert.False(note.ShowLabel);
            Assert.Equal(2, note.ColumnSpan);
            Assert.Equal("Looks good", note.ValidMessage);

            var paid = Editor<Switch>(form, "Paid");
            Assert.False(paid.IsToggled);
            paid.IsToggled = true;
            Assert.Equal("yes", booking.Paid);

            // The date is typed as short-date text in the current culture, since Day is edited in
            // an Entry here.
            Editor<Entry>(form, "Day").Text = new DateTime(2025, 2, 1).ToString("d", CultureInfo.CurrentCulture);
            Assert.False(form.Validate());
            Assert.Equal("The field Day is invalid.", form.GetDataFormItem("Day").ErrorMessage);
        }

        [Fact]
        public void FailedValidationKeepsTheOldValue()
        {
            var person = new Person { Name = "Kim", Age = 30 };
            var form = Show(person);

            Editor<Entry>(form, "Name").Text = "";
            Editor<Entry>(form, "Age").Text = "200";
            Editor<Entry>(form, "Email").Text = "kim@example.org";
            form.Commit();

            // Commit writes each field on its own: Name and Age fail validation and keep their old
            // values, while the valid Email is still written.
            Assert.Equal("Kim", person.Name);
            Assert.Equal(30, person.Age);
            Assert.Equal("kim@example.org", person.Email);
            Assert.Equal("The Full name field is required.", form.GetDataFormItem("Name").ErrorMessage);
        }

        [Fact]
        public void TextThatIsNoNumberIsInvalid()
        {
            var form = Show(new Person { Name = "Kim" });

            Editor<Entry>(form, "Age").Text = "many";

            Assert.False(form.Validate());
            // Text that does not parse as an int gives this message, built from the text and the
            // field name.
            Assert.Equal("'many' is not a valid value for Age.", form.GetDataFormItem("Age").ErrorMessage);
        }

        [Fact]
        public void NestedAndIndexedPathsAreReadAndWritten()
        {
            var person = new Person { Address = new Address { City = "Seoul" } };
            var form = Show(person, form =>
            {
                form.AutoGenerateItems = false;
                // FieldName may be a property path, with dots for nested objects and an index for
                // list or array elements.
                form.Items.Add(new DataFormTextItem { FieldName = "Address.City" });
                form.Items.Add(new DataFormTextItem { FieldName = "Tags[1]" });
                form.Items.Add(new DataFormTextItem { FieldName = "Codes[0]" });
            });

            Assert.Equal("Seoul", Editor<Entry>(form, "Address.City").Text);
            Assert.Equal("b", Editor<Entry>(form, "Tags[1]").Text);
            Editor<Entry>(form, "Address.City").Text = "Busan";
            Editor<Entry>(form, "Tags[1]").Text = "c";
            Editor<Entry>(form, "Codes[0]").Text = "z";
            form.Commit();

            Assert.Equal("Busan", person.Address.City);
            // Commit replaces single elements in place: Tags[1] in the list and Codes[0] in the
            // array.
            Assert.Equal(new[] { "a", "c" }, person.Tags);
            Assert.Equal(new[] { "z", "y" }, person.Codes);
        }

        [Fact]
        public void ManualCommitModeWaitsForCommit()
        {
            var person = new Person { Member = false };
            // In Manual mode a toggled switch waits for Commit, whereas in the default mode a
            // switch or radio writes at once (as with Paid and Level above).
            var form = Show(person, form => form.CommitMode = DataFormCommitMode.Manual);

            Editor<Switch>(form, "Member").IsToggled = true;
            Assert.False(person.Member);
            form.Commit();
            Assert.True(person.Member);
        }

        [Fact]
        public void NewPickerSourceKeepsTheValueAndDisplayPathCommitsTheObject()
        {
            var korea = new Country { Code = "KR", Title = "Korea" };
            var japan = new Country { Code = "JP", Title = "Japan" };
            var trip = new Trip { Country = korea };
            var form = Show(trip, form =>
            {
                form.RegisterEditor("Country", DataFormEditorType.Picker);
                form.GenerateDataFormItem += (sender, e) =>
                {
                    if (e.DataFormItem is DataFormPickerItem picker)
                    {
                        picker.ItemsSource = new List<Country> { japan, korea };
                        picker.DisplayMemberPath = "Title";
                    }
                };
            });
            var picker = Editor<Picker>(form, "Country");
            // The picker lists display texts, so its SelectedItem is the title "Korea", not the
            // Country object.
            Assert.Equal("Korea", picker.SelectedItem);

            ((DataFormPickerItem)form.GetDataFormItem("Country")).ItemsSource = new List<Country> { korea };
            // A new source that still contains the current value keeps both the model value and
            // the selection.
            Assert.Same(korea, trip.Country);
            Assert.Equal("Korea", picker.SelectedItem);

            ((DataFormPickerItem)form.GetDataFormItem("Country")).ItemsSource = new List<Country> { japan, korea };
            // Choosing a title commits the matching Country object from the source.
            picker.SelectedItem = "Japan";
            Assert.Same(japan, trip.Country);

            ((DataFormPickerItem)form.GetDataFormItem("Country")).ItemsSource = new Queue<Country>(new[] { korea, japan });
            // A Queue, which is not a list, is accepted too and shown in its enumeration order.
            Assert.Equal(new[] { "Korea", "Japan" }, picker.ItemsSource.Cast<object>());
        }

        [Fact]
        public void NewRadioSourceAddsButtonsThatCommit()
        {
            var korea = new Country { Code = "KR", Title = "Korea" };
            var japan = new Country { Code = "JP", Title = "Japan" };
            var trip = new Trip { Country = korea };
            var form = Show(trip, form =>
            {
                form.RegisterEditor("Country", DataFormEditorType.RadioGroup);
                form.GenerateDataFormItem += (sender, e) =>
                {
                    if (e.DataFormItem is DataFormRadioGroupItem radio)
                    {
                        radio.ItemsSource = new List<Country> { korea };
                        radio.DisplayMemberPath = "Title";
                    }
                };
            });

            ((DataFormRadioGroupItem)form.GetDataFormItem("Country")).ItemsSource = new Queue<Country>(new[] { korea, japan });
            // Setting a new source rebuilds the radio buttons to match it, each showing the Title,
            // and checking one commits its Country.
            var radios = Editor<VerticalStackLayout>(form, "Country").Children.Cast<RadioButton>().ToList();
            Assert.Equal(new[] { "Korea", "Japan" }, radios.Select(r => r.Content));
            radios[1].IsChecked = true;
            Assert.Same(japan, trip.Country);
        }

        [Fact]
        public void EmptyNumberOfNullableTypeIsNull()
        {
            var trip = new Trip { Seats = 2 };
            var form = Show(trip);

            // Empty text for an int? is valid and commits null.
            Editor<Entry>(form, "Seats").Text = "";
            Assert.True(form.Validate());
            form.Commit();
            Assert.Null(trip.Seats);
        }

        [Fact]
        public void FormWorksWhileTheLicenceCheckRefuses()
        {
            var form = Show(new Person { Name = "Kim" });

            // The licence check returns false, yet the form still builds and fills its editors.
            Assert.False(LicenseHelper.ValidateLicense(form, false));
            Assert.Equal("Kim", Editor<Entry>(form, "Name").Text);
        }
    }
}
