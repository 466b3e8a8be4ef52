/*
 * Namespaces that files import but hold nothing the app uses.
 */
namespace ObreTo.Views.Server { }
namespace ObreTo.Views.Preference { }
namespace ObreTo.Views.Converters { }
namespace ObreTo.ViewModels.ToplegendDesc { }
namespace ObreTo.Statics { }
namespace ObreTo.Pages { }
namespace ObreTo.ModalPage { }
namespace ObreTo.Helpers { }
namespace ObreTo.Extensions { }
namespace ObreTo.Db { }
