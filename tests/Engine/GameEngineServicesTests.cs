/*
 * Checks two things about GameEngineServices. GameEngine.Update calls registered components in the
 * order they were added to Services, and only after them those in PostServices. The service table
 * keeps the first provider for each type, refuses one component under two types and refuses null,
 * and also answers lookups by index.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using Xunit;

namespace Tests.Engine
{
    public class GameEngineServicesTests
    {
        private class Engine : GameEngine
        {
            /// <summary>
            /// NoGraphics gives a null device and discards event handlers, so an engine can be
            /// built without any graphics.
            /// </summary>
            public Engine() : base(new NoGraphics()) { }
        }

        private class NoGraphics : IGraphicsDeviceService
        {
            public GraphicsDevice GraphicsDevice { get { return null; } }
            public event EventHandler<EventArgs> DeviceCreated { add { } remove { } }
            public event EventHandler<EventArgs> DeviceDisposing { add { } remove { } }
            public event EventHandler<EventArgs> DeviceReset { add { } remove { } }
            public event EventHandler<EventArgs> DeviceResetting { add { } remove { } }
        }

        private class Recorder : GameEngineComponent
        {
            private readonly List<string> _log;
            private readonly string _name;

            public Recorder(GameEngine game, List<string> log, string name) : base(game)
            {
                _log = log;
                _name = name;
            }

            public override void Update(GameEngineTime elapsedTime)
            {
                _log.Add(_name);
            }
        }

        /// <summary>
        /// These empty classes serve only as service-type keys.
        /// </summary>
        private class First { }
        private class Second { }
        private class Third { }

        [Fact]
        public void UpdateRunsServicesInRegistrationOrderThenPostServices()
        {
            var engine = new Engine();
            var log = new List<string>();
            // The PostServices entry is added first yet still expected to run last.
            engine.PostServices.AddService(typeof(First), new Recorder(engine, log, "post"));
            // Second is registered before First, so the expected order follows registration, not
            // type.
            engine.Services.AddService(typeof(Second), new Recorder(engine, log, "b"));
            engine.Services.AddService(typeof(First), new Recorder(engine, log, "a"));
            // A plain object is not a component, and nothing appears in the log for it.
            engine.Services.AddService(typeof(Third), new object());

            engine.Update(new GameEngineTime { ElapsedGameTime = TimeSpan.FromSeconds(1 / 60.0) });

            Assert.Equal(new[] { "b", "a", "post" }, log);
        }

        [Fact]
        public void FirstProviderStaysAndOneComponentCannotServeTwoTypes()
        {
            var engine = new Engine();
            var services = new GameEngineServices();
            var component = new Recorder(engine, new List<string>(), "c");
            var first = new object();

            services.AddService(typeof(First), first);
            // A second provider for the same type is ignored without an exception.
            services.AddService(typeof(First), new object());
            Assert.Same(first, services.GetService(typeof(First)));

            services.AddService(typeof(Second), component);
            Assert.Throws<ArgumentException>(() => services.AddService(typeof(Third), component));
            Assert.Throws<ArgumentNullException>(() => services.AddService(typeof(Third), null));

            services.RemoveService(typeof(First));
            Assert.Null(services.GetService(typeof(First)));
            // With First removed, index 0 is the component under Second; an index past the end
            // gives null rather than throwing.
            Assert.Same(component, services.GetService(0));
            Assert.Null(services.GetService(5));
        }
    }
}
