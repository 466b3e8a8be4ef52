/*
 * Preference keys named by code (the key string is the member name).
 */
namespace ObreTo.Common;

public enum Setting
{
    SELECTED_CAMERA
}
