/*
 * Flag of the server's song rows: N no, Y yes, and for Mr the other media kinds E and P. Newtonsoft
 * reads it from the JSON names ("Y", "N", "E", "P"); SQLite stores it as its number.
 */
namespace ObreTo.Models;

public enum FsYn
{
    N,
    Y,
    E,
    P
}
