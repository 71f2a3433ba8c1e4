// Namespaces of the library that the game's files import but whose types it no longer uses.
namespace WaveEngine.Extensions.Animation { }
namespace WaveEngine.Extensions.Extensions { }
namespace WaveEngine.Extensions.GameActions { }
namespace WaveEngine.Extensions.Graphics2D { }
namespace WaveEngine.Extensions.ITasksArgs { }
namespace WaveEngine.Extensions.Layers { }
namespace WaveEngine.Extensions.Managers { }
namespace WaveEngine.Extensions.Scenes { }
namespace WaveEngine.Extensions.Scheduler { }
namespace WaveEngine.Extensions.Screens { }
namespace WaveEngine.Extensions.Services { }
namespace WaveEngine.Extensions.Timeline { }
namespace WaveEngine.Extensions.Tweening { }
namespace WaveEngine.WaveExtensions.UI { }
