/*
 * Demo list for the layout check page: a few animals shown in a horizontal list.
 */
namespace ObreTo.Models;

public static class MonkeyData
{
    public static List<Animal> Monkeys { get; } = new List<Animal>
    {
        new Animal { Name = "Baboon", Location = "Africa & Asia", Details = "Baboons are African and Arabian Old World monkeys.", ImageUrl = "splash.png" },
        new Animal { Name = "Capuchin Monkey", Location = "Central & South America", Details = "The capuchin monkeys are New World monkeys.", ImageUrl = "splash.png" },
        new Animal { Name = "Golden Snub-nosed Monkey", Location = "China", Details = "An Old World monkey of the mountain forests.", ImageUrl = "splash.png" },
    };
}
