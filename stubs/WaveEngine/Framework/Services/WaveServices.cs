// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Common.Graphics;

namespace WaveEngine.Framework.Services
{
    /// <summary>
    /// The registry of services. RegisterService calls Initialize, UnregisterService calls Terminate;
    /// registered UpdatableServices are updated once a frame by Game.UpdateFrame (through UpdateServices).
    /// The engine's own services (Storage, Platform, ...) are registered at start and again by Reset,
    /// which Game.Initialize calls so that each game starts from a fresh set.
    /// </summary>
    public static class WaveServices
    {
        private static readonly List<Service> Services = new List<Service>();

        static WaveServices()
        {
            RegisterEngineServices();
        }

        public static Storage Storage { get { return GetService<Storage>(); } }

        public static Platform Platform { get { return GetService<Platform>(); } }

        public static ViewportManager ViewportManager { get { return GetService<ViewportManager>(); } }

        public static ScreenContextManager ScreenContextManager { get { return GetService<ScreenContextManager>(); } }

        public static Input Input { get { return GetService<Input>(); } }

        public static TouchPanel TouchPanel { get { return GetService<TouchPanel>(); } }

        public static TimerFactory TimerFactory { get { return GetService<TimerFactory>(); } }

        public static Random Random { get { return GetService<Random>(); } }

        public static Assets Assets { get { return GetService<Assets>(); } }

        public static TaskScheduler TaskScheduler { get { return GetService<TaskScheduler>(); } }

        public static InAppPurchase InAppPurchase { get { return GetService<InAppPurchase>(); } }

        public static MusicPlayer MusicPlayer { get { return GetService<MusicPlayer>(); } }

        public static SoundPlayer SoundPlayer { get { return GetService<SoundPlayer>(); } }

        public static GraphicsDevice GraphicsDevice { get; private set; }

        public static void RegisterService<T>(T service) where T : Service
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            lock (Services)
            {
                if (Services.Any(s => s.GetType() == service.GetType()))
                {
                    throw new InvalidOperationException("Service already registered: " + service.GetType().Name);
                }

                Services.Add(service);
            }

            service.Initialize();
        }

        public static void UnregisterService<T>() where T : Service
        {
            T service = GetService<T>();
            if (service == null)
            {
                return;
            }

            lock (Services)
            {
                Services.Remove(service);
            }

            service.Terminate();
        }

        public static T GetService<T>() where T : Service
        {
            lock (Services)
            {
                T found = null;
                foreach (Service service in Services)
                {
                    if (service.GetType() == typeof(T))
                    {
                        return (T)service;
                    }

                    found = found ?? service as T;
                }

                return found;
            }
        }

        /// <summary>Updates every registered UpdatableService (called once a frame by Game.UpdateFrame).</summary>
        internal static void UpdateServices(TimeSpan gameTime)
        {
            UpdatableService[] updatables;
            lock (Services)
            {
                updatables = Services.OfType<UpdatableService>().ToArray();
            }

            foreach (UpdatableService service in updatables)
            {
                bool stillRegistered;
                lock (Services)
                {
                    stillRegistered = Services.Contains(service);
                }

                if (stillRegistered)
                {
                    service.Update(gameTime);
                }
            }
        }

        /// <summary>Terminates every service and registers fresh engine services.</summary>
        internal static void Reset()
        {
            Service[] all;
            lock (Services)
            {
                all = Services.ToArray();
                Services.Clear();
            }

            for (int i = all.Length - 1; i >= 0; i--)
            {
                all[i].Terminate();
            }

            RegisterEngineServices();
        }

        private static void RegisterEngineServices()
        {
            GraphicsDevice = new GraphicsDevice();
            RegisterService(new Storage());
            RegisterService(new Platform());
            RegisterService(new ViewportManager());
            RegisterService(new ScreenContextManager());
            RegisterService(new Input());
            RegisterService(new TouchPanel());
            RegisterService(new TimerFactory());
            RegisterService(new Random());
            RegisterService(new Assets());
            RegisterService(new TaskScheduler());
            RegisterService(new InAppPurchase());
            RegisterService(new MusicPlayer());
            RegisterService(new SoundPlayer());
        }
    }
}
