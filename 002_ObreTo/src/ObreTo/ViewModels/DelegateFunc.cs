/*
 * Action run when the user answers YES in MainPage's message popup (e.g. log out).
 */
namespace ObreTo.ViewModels;

public delegate void DelegateFunc();
