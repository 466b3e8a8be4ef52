/*
 * Tests DataSource's filtering, sorting, grouping and live updates over a small song list. Each
 * test builds its own collection from Songs(), so edits in one test never reach another. Grouped
 * adds group descriptors in order. Rows turns DisplayItems into strings, showing group headers as
 * "[key]", and checks the view's Count and indexer against its enumeration. The live-update tests
 * change the source collection after the view exists, then compare the rows, Items and the
 * recorded CollectionChanged events with hand-traced expectations.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.DataSource.Extensions;
using Xunit;

namespace DataSource.Tests
{
    public class DataSourceTests
    {
        /// <summary>
        /// A reference type with no Equals or comparison of its own, so as a group key it only ties
        /// records that hold the very same instance.
        /// </summary>
        public class Singer
        {
            public string Name { get; set; }
        }

        public class Song
        {
            public string Title { get; set; }
            public string Genre { get; set; }
            public int Year { get; set; }
            public Singer Singer { get; set; }
        }

        /// <summary>
        /// Source order is Rain, Dance Now, Autumn, Old Tune, and many expected lists below follow
        /// it. Singer is left null on every song.
        /// </summary>
        static ObservableCollection<Song> Songs() => new ObservableCollection<Song>
        {
            new Song { Title = "Rain", Genre = "Ballad", Year = 2001 },
            new Song { Title = "Dance Now", Genre = "Dance", Year = 2010 },
            new Song { Title = "Autumn", Genre = "Ballad", Year = 2015 },
            new Song { Title = "Old Tune", Genre = "Trot", Year = 1985 },
        };

        /// <summary>
        /// Descriptors are added in the order given, so the first name forms the top-level groups
        /// and each later one nests inside them. For example, (Genre, Year) gives "[Ballad]" then
        /// "[2001]" beneath it.
        /// </summary>
        static Syncfusion.Maui.DataSource.DataSource Grouped(object source, params string[] groupBy)
        {
            var ds = new Syncfusion.Maui.DataSource.DataSource { Source = source };
            foreach (string name in groupBy)
                ds.GroupDescriptors.Add(new GroupDescriptor { PropertyName = name });
            return ds;
        }

        /// <summary>
        /// A null group key prints as "[]" because string interpolation renders null as empty. Any
        /// row that is not a GroupResult is cast to Song.
        /// </summary>
        static string Row(object row) => row is GroupResult g ? $"[{g.Key}]" : ((Song)row).Title;

        // Rows as the enumerator gives them; also checks that Count and the indexer agree with it.
        static List<string> Rows(Syncfusion.Maui.DataSource.DataSource ds)
        {
            var rows = new List<string>();
            foreach (object row in ds.DisplayItems)
                rows.Add(Row(row));
            Assert.Equal(rows.Count, ds.DisplayItems.Count);
            // Rebuilding the list through the indexer, index by index, makes a mismatch between
            // random access and enumeration fail here, for example when groups are collapsed.
            Assert.Equal(rows, Enumerable.Range(0, rows.Count).Select(i => Row(ds.DisplayItems[i])));
            return rows;
        }

        /// <summary>
        /// Works on ds.Items and on a group's Items alike, so headers and records can be compared
        /// with the same helper.
        /// </summary>
        static List<string> Titles(IEnumerable<object> items) => items.Select(Row).ToList();

        [Fact]
        public void Filter_LeavesOutRejectedRecords()
        {
            // Old Tune (1985) fails the Year >= 2000 test. The rest keep source order, both in
            // Items and in the ungrouped display rows.
            var ds = new Syncfusion.Maui.DataSource.DataSource { Source = Songs(), Filter = s => ((Song)s).Year >= 2000 };

            Assert.Equal(new[] { "Rain", "Dance Now", "Autumn" }, Titles(ds.Items));
            Assert.Equal(new[] { "Rain", "Dance Now", "Autumn" }, Rows(ds));
        }

        [Fact]
        public void Sort_OrdersItemsByProperty()
        {
            var ds = new Syncfusion.Maui.DataSource.DataSource { Source = Songs() };
            // No Direction is set here, so the expected order is ascending by title.
            ds.SortDescriptors.Add(new SortDescriptor { PropertyName = nameof(Song.Title) });

            Assert.Equal(new[] { "Autumn", "Dance Now", "Old Tune", "Rain" }, Titles(ds.Items));
        }

        [Fact]
        public void Group_DisplayItemsShowHeadersThenTheirRecords()
        {
            var ds = Grouped(Songs(), nameof(Song.Genre));

            // Within a group, records keep source order, which is why Rain comes before Autumn.
            Assert.Equal(new[] { "[Ballad]", "Rain", "Autumn", "[Dance]", "Dance Now", "[Trot]", "Old Tune" }, Rows(ds));
            var ballad = (GroupResult)ds.DisplayItems[0];
            Assert.Equal(2, ballad.Count);
            Assert.Equal(new[] { "Rain", "Autumn" }, Titles(ballad.Items));
            // Items[1] is Dance Now. In the display rows it sits after [Ballad], Rain, Autumn and
            // [Dance], so its index is 4.
            Assert.Equal(4, ds.DisplayItems.IndexOf(ds.Items[1]));
        }

        [Fact]
        public void CollectionChanges_AddAndRemoveRecordsAndGroups()
        {
            var songs = Songs();
            var ds = Grouped(songs, nameof(Song.Genre));
            var events = new List<NotifyCollectionChangedEventArgs>();
            ds.DisplayItems.CollectionChanged += (s, e) => events.Add(e);

            // Flow opens a new Rap group, which is appended after the existing seven rows.
            songs.Add(new Song { Title = "Flow", Genre = "Rap" });
            songs.Add(new Song { Title = "Moon", Genre = "Ballad" });
            // Index 3 of the source is now Old Tune (Rain, Dance Now, Autumn, Old Tune, Flow,
            // Moon). As the Trot group's only record, its removal takes the header with it.
            songs.RemoveAt(3);

            Assert.Equal(new[] { "[Ballad]", "Rain", "Autumn", "Moon", "[Dance]", "Dance Now", "[Rap]", "Flow" }, Rows(ds));
            Assert.Equal(new[] { "Rain", "Dance Now", "Autumn", "Flow", "Moon" }, Titles(ds.Items));
            Assert.Equal(new[] { "[Rap]", "Flow" }, Titles(events[0].NewItems.Cast<object>()));
            // Before this add, rows 0 to 6 were taken, so the new header and record start at 7.
            Assert.Equal(7, events[0].NewStartingIndex);
            Assert.Equal(new[] { "Moon" }, Titles(events[1].NewItems.Cast<object>()));
            Assert.Equal(new[] { "[Trot]", "Old Tune" }, Titles(events[2].OldItems.Cast<object>()));
            // After Moon was inserted at row 3, the Trot header moved from row 5 to row 6
            // ([Ballad], Rain, Autumn, Moon, [Dance], Dance Now, [Trot]).
            Assert.Equal(6, events[2].OldStartingIndex);
        }

        [Fact]
        public void CollectionChanges_FlatViewFollowsSourcePositions()
        {
            var songs = Songs();
            var ds = new Syncfusion.Maui.DataSource.DataSource { Source = songs, Filter = s => ((Song)s).Year >= 2000 };
            var events = new List<NotifyCollectionChangedEventArgs>();
            ds.DisplayItems.CollectionChanged += (s, e) => events.Add(e);

            // Inserted at the end of the source; the filtered view already holds three items, so
            // the new item is expected at index 3.
            songs.Insert(4, new Song { Title = "Moon", Year = 2020 });
            // Rain passes the filter and is first in the view, so it leaves from view index 0.
            songs.RemoveAt(0);

            Assert.Equal(new[] { "Dance Now", "Autumn", "Moon" }, Titles(ds.Items));
            Assert.Equal(3, events[0].NewStartingIndex);
            Assert.Equal(0, events[1].OldStartingIndex);
            // Clearing the source is expected to empty the view as well.
            songs.Clear();
            Assert.Empty(ds.Items);
        }

        [Fact]
        public void NewSource_OldSourceIsNoLongerFollowed()
        {
            var old = Songs();
            var ds = new Syncfusion.Maui.DataSource.DataSource { Source = old };

            // Take(2) keeps Rain and Dance Now. The old collection is changed only after the swap,
            // so a view still listening to it would gain Moon.
            ds.Source = new ObservableCollection<Song>(old.Take(2));
            old.Add(new Song { Title = "Moon" });

            Assert.Equal(new[] { "Rain", "Dance Now" }, Titles(ds.Items));
        }

        [Fact]
        public void Navigation_WalksNestedGroups()
        {
            var songs = Songs();
            // Autumn now shares 2001 with Rain, so both Ballad songs fall into one nested [2001]
            // group.
            songs[2].Year = 2001;
            var ds = Grouped(songs, nameof(Song.Genre), nameof(Song.Year));

            Assert.Equal(new[] { "[Ballad]", "[2001]", "Rain", "Autumn", "[Dance]", "[2010]", "Dance Now", "[Trot]", "[1985]", "Old Tune" }, Rows(ds));
            // Level 1 picks the Genre headers only and skips the nested Year headers.
            var topGroups = ds.DisplayItems.OfType<GroupResult>().Where(g => g.Level == 1).ToList();
            // On the list of top groups, the last item is the last record under the last group:
            // Trot, then 1985, then Old Tune.
            Assert.Equal("Old Tune", Row(topGroups.GetGroupLastItem()));
            // On a single group, the search goes down through the nested [2001] group to its last
            // record, Autumn.
            Assert.Equal("Autumn", Row(topGroups[0].GetGroupLastItem()));
        }

        [Fact]
        public void CollapsedGroup_HidesItsRecords()
        {
            var ds = Grouped(Songs(), nameof(Song.Genre));
            ((GroupResult)ds.DisplayItems[0]).IsExpand = false;

            // Collapsing keeps the [Ballad] header but drops Rain and Autumn from the rows; the
            // other groups shift up.
            Assert.Equal(new[] { "[Ballad]", "[Dance]", "Dance Now", "[Trot]", "Old Tune" }, Rows(ds));
            // A record hidden by a collapsed group has no row, so IndexOf reports -1 even though
            // the record is still in Items.
            Assert.Equal(-1, ds.DisplayItems.IndexOf(ds.Items[0]));
        }

        [Fact]
        public void AddToCollapsedGroup_RaisesNoVisibleRow()
        {
            var songs = Songs();
            var ds = Grouped(songs, nameof(Song.Genre));
            ((GroupResult)ds.DisplayItems[0]).IsExpand = false;
            var added = new List<object>();
            ds.DisplayItems.CollectionChanged += (s, e) => added.AddRange(e.NewItems.Cast<object>());

            // Moon joins the collapsed Ballad group, so no row becomes visible and no event with
            // new items is expected.
            songs.Add(new Song { Title = "Moon", Genre = "Ballad" });

            Assert.Empty(added);
            // Count counts the group's records whether shown or not: Rain, Autumn and Moon make 3.
            Assert.Equal(3, ((GroupResult)ds.DisplayItems[0]).Count);
        }

        [Fact]
        public void DescendingSort_NextDescriptorBreaksTies()
        {
            var ds = new Syncfusion.Maui.DataSource.DataSource { Source = Songs() };
            // Descending genre gives Trot, Dance, Ballad. Only the two Ballad songs tie, so the
            // year descriptor decides just their order.
            ds.SortDescriptors.Add(new SortDescriptor { PropertyName = nameof(Song.Genre), Direction = ListSortDirection.Descending });
            ds.SortDescriptors.Add(new SortDescriptor { PropertyName = nameof(Song.Year), Direction = ListSortDirection.Descending });

            // Within Ballad, Autumn (2015) comes before Rain (2001) because of the descending
            // year.
            Assert.Equal(new[] { "Old Tune", "Dance Now", "Autumn", "Rain" }, Titles(ds.Items));
        }

        [Fact]
        public void SortedGroups_NewRecordTakesItsSortedPlace()
        {
            var songs = Songs();
            var ds = Grouped(songs, nameof(Song.Genre));
            // The mode is set before the sort descriptor and before the add, so the new record is
            // expected at its sorted place rather than at the end of its group.
            ds.LiveDataUpdateMode = LiveDataUpdateMode.AllowDataShaping;
            ds.SortDescriptors.Add(new SortDescriptor { PropertyName = nameof(Song.Title) });

            // Breeze sorts before Old Tune inside Trot, and before Dance Now in the flat Items.
            songs.Add(new Song { Title = "Breeze", Genre = "Trot" });

            Assert.Equal(new[] { "[Ballad]", "Autumn", "Rain", "[Dance]", "Dance Now", "[Trot]", "Breeze", "Old Tune" }, Rows(ds));
            Assert.Equal(new[] { "Autumn", "Breeze", "Dance Now", "Old Tune", "Rain" }, Titles(ds.Items));
        }

        [Fact]
        public void RemovingLastRecordOfSubGroup_KeepsParentGroup()
        {
            var songs = Songs();
            var ds = Grouped(songs, nameof(Song.Genre), nameof(Song.Year));

            // Rain was the only 2001 Ballad, so its [2001] group goes. [Ballad] stays because
            // Autumn still fills its [2015] group.
            songs.RemoveAt(0);

            Assert.Equal(new[] { "[Ballad]", "[2015]", "Autumn", "[Dance]", "[2010]", "Dance Now", "[Trot]", "[1985]", "Old Tune" }, Rows(ds));
        }

        [Fact]
        public void FilteredRecordAdded_CreatesNoGroup()
        {
            var songs = Songs();
            var ds = Grouped(songs, nameof(Song.Genre));
            // Setting the filter after grouping removes Old Tune, and with it the whole Trot
            // group.
            ds.Filter = s => ((Song)s).Year >= 2000;

            // Oldie (1970) fails the filter, so no [Rock] group may appear.
            songs.Add(new Song { Title = "Oldie", Genre = "Rock", Year = 1970 });

            Assert.Equal(new[] { "[Ballad]", "Rain", "Autumn", "[Dance]", "Dance Now" }, Rows(ds));

            // A separate GroupList over the same DataSource. Adding the rejected record with index
            // -1 must still leave it without any group.
            var groups = new GroupList(ds);
            groups.AddItemInGroup(songs[^1], -1);
            Assert.Empty(groups);
        }

        [Fact]
        public void NullKeys_FormOneGroupApartFromKeyedRecords()
        {
            var songs = Songs();
            // Dance Now loses its genre. Its group is expected to show as "[]" in the place the
            // Dance group held.
            songs[1].Genre = null;
            var ds = Grouped(songs, nameof(Song.Genre));

            // Genre is never set on Untitled, so it is null and joins the same keyless group, not
            // a second one.
            songs.Add(new Song { Title = "Untitled" });

            Assert.Equal(new[] { "[Ballad]", "Rain", "Autumn", "[]", "Dance Now", "Untitled", "[Trot]", "Old Tune" }, Rows(ds));
        }

        [Fact]
        public void NonComparableKeys_GroupByEquality()
        {
            var one = new Singer { Name = "One" };
            var two = new Singer { Name = "Two" };
            // A plain array, which raises no change events. One Singer instance is shared by A and
            // C.
            var songs = new[] { new Song { Title = "A", Singer = one }, new Song { Title = "B", Singer = two }, new Song { Title = "C", Singer = one } };

            var ds = Grouped(songs, nameof(Song.Singer));

            // A and C share the same Singer instance, so they form the first group even though B
            // lies between them in the array.
            Assert.Equal(new[] { "A", "C" }, Titles(((GroupResult)ds.DisplayItems[0]).Items));
            // Index 3 follows the first header and its two records.
            Assert.Equal(new[] { "B" }, Titles(((GroupResult)ds.DisplayItems[3]).Items));
        }

        [Fact]
        public void DisplayItems_CopyGivesTheEnumeratedRows()
        {
            var ds = Grouped(Songs(), nameof(Song.Genre));

            // ToList may copy through the collection's CopyTo instead of enumerating, so this
            // checks that path gives the same rows as Rows.
            Assert.Equal(Rows(ds), Titles(ds.DisplayItems.ToList()));
        }

        [Fact]
        public void DisplayItems_AreReadOnlyAndFindTheirRows()
        {
            var ds = Grouped(Songs(), nameof(Song.Genre));

            // The view only reflects the source and is not edited directly.
            Assert.True(ds.DisplayItems.IsReadOnly);
            Assert.True(ds.DisplayItems.Contains(ds.Items[1]));
            // The Song here has the same default values as nothing in the view, but is a new
            // instance, so a row must be found by reference, not by field values.
            Assert.False(ds.DisplayItems.Contains(new Song()));
        }
    }
}
