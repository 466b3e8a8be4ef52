/*
 * A plain data shape for one demo animal, with its image address.
 */
namespace ObreTo.Models;

public class Animal
{	
	public string Name { get; set; }
	public string Location { get; set; }
	public string Details { get; set; }
	public string ImageUrl { get; set; }
}
