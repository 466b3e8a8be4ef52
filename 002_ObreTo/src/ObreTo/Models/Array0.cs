/*
 * Row of Result[0] of specs 200 and 311; the app reads none of its fields.
 */
namespace ObreTo.Models;

public class Array0
{
}
