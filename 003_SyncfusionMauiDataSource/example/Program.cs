// Example for part 003: a DataSource over a few songs, grouped by genre, sorted by title and
// filtered by year; then a song is added to and removed from the source.
using System.Collections.ObjectModel;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.DataSource.Extensions;

var songs = new ObservableCollection<Song>
{
    new Song("Rain", "Ballad", 2001),
    new Song("Dance Now", "Dance", 2010),
    new Song("Autumn", "Ballad", 2015),
    new Song("Old Tune", "Trot", 1985),
    new Song("Bounce", "Dance", 2020),
};
var dataSource = new DataSource { Source = songs, Filter = item => ((Song)item).Year >= 2000 };
dataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = nameof(Song.Genre) });
dataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = nameof(Song.Title) });
Print("grouped by genre, sorted by title, year >= 2000");

songs.Add(new Song("Hip Hop Hooray", "Hip-hop", 2005));
songs.Remove(songs[1]);
Print("after adding \"Hip Hop Hooray\" and removing \"Dance Now\"");

void Print(string title)
{
    Console.WriteLine($"{title}: {dataSource.Items.Count} items, {dataSource.DisplayItems.Count} rows");
    foreach (object row in dataSource.DisplayItems)
        Console.WriteLine(row is GroupResult group ? $"[{group.Key}] ({group.Count})" : $"    {row}");
}

record Song(string Title, string Genre, int Year)
{
    public override string ToString() => $"{Title} ({Year})";
}
