/*
 * Process-wide singleton that owns the registry of named contexts and the set currently active.
 * The first access to Instance builds it: it creates a persistent AppMonoBehaviour object,
 * registers four context names and begins ApplicationContext. Beginning a context builds its
 * services and stores it as active. It then injects into the context and its services, calls Begin
 * and posts a BegunContextMessage for the context's type. Service lookups search every active
 * context, so injection can draw services from any context already running.
 */
using System;
using System.Collections.Generic;
using Game.Mail;
using RSG;
using UnityEngine;
using UnityEngine.Assertions;

namespace Game.Core {
    public class App {
        private static App _instance = null;

        private static bool _initialized = false;

        private readonly Dictionary<Type, BegunContextMessage> _contextMessages = new Dictionary<Type, BegunContextMessage>();

        private Dictionary<string, Type> _contexts = new Dictionary<string, Type>();
        private Dictionary<string, Context> _activeContexts = new Dictionary<string, Context>();

        private App() {
            // Set first so that injection during BeginContext, which reaches App.Instance through
            // Container, gets this object instead of constructing a second App.
            _instance = this;

            var appMonoBehaviourObject = new GameObject("AppMonoBehaviour");
            appMonoBehaviourObject.AddComponent<AppMonoBehaviour>();
            GameObject.DontDestroyOnLoad(appMonoBehaviourObject);

            AddContext("ApplicationContext", typeof(ApplicationContext));
            AddContext("MenuContext", typeof(MenuContext));
            AddContext("MatchContext", typeof(MatchContext));
            AddContext("PlayerContext", typeof(PlayerContext));

            BeginContext("ApplicationContext");
            Promise.UnhandledException += UnhandledExceptionHandler;
        }

        public static App Instance {
            get {
                // After the first construction, the getter only returns _instance.
                if (_instance == null && !_initialized) {
                    _instance = new App();
                    _initialized = true;
                }

                return _instance;
            }
        }

        private void UnhandledExceptionHandler(object sender, ExceptionEventArgs e) {
        }

        /// <summary>
        /// Runs the same steps as BeginContext for a caller-made instance. Its runtime type must be
        /// one registered through AddContext, or the message lookup throws. Reusing an active name
        /// throws from Dictionary.Add.
        /// </summary>
        public void StartContext(string contextName, Context instance) {
            instance.Build();
            _activeContexts.Add(contextName, instance);
            Resolve(instance);
            instance.Resolve();
            instance.Begin();
            MailMessenger.AddMessageToInbox(_contextMessages[instance.GetType()]);
        }

        public Type GetContextType(string contextName) {
            return _contexts[contextName];
        }

        public void BeginContext(string contextName) {
            var type = _contexts[contextName];
            var context = (Context)Activator.CreateInstance(type);
            context.Build();
            // Added to the active set before resolving, so the context's own services can be found
            // while injecting into it and into them.
            _activeContexts.Add(contextName, context);
            // Fills the context's own [Inject] fields. Build only creates the services; this step
            // assigns them to those fields.
            Resolve(context);
            context.Resolve();
            context.Begin();
            MailMessenger.AddMessageToInbox(_contextMessages[type]);
        }

        /// <summary>
        /// An unknown or inactive name is ignored.
        /// </summary>
        public void EndContext(string contextName) {
            Context context = null;
            _activeContexts.TryGetValue(contextName, out context);
            if (context != null)
                context.End();
            _activeContexts.Remove(contextName);
        }

        public Service FindController(Type type) {
            // Returns the first match in dictionary enumeration order. Types must match exactly,
            // as in Container.FindController.
            foreach (var controller in _activeContexts) {
                var found = controller.Value.FindController(type);
                if (found != null)
                    return found;
            }

            return null;
        }

        public T FindController<T>() where T : Service {
            return (T)FindController(typeof(T));
        }

        public Context FindContext(string name) {
            Context result;
            _activeContexts.TryGetValue(name, out result);
            return result;
        }

        /// <summary>
        /// Uses is, so a subclass of T also matches.
        /// </summary>
        public Context FindContext<T>() {
            foreach (var context in _activeContexts) {
                if (context.Value is T)
                    return context.Value;
            }

            return null;
        }

        /// <summary>
        /// Goes through ApplicationContext, so that context must already be active.
        /// </summary>
        public void Resolve(object o) {
            Context app = FindContext<ApplicationContext>();
            app.Resolve(o);
        }

        private void AddContext(string name, Type type) {
            _contexts.Add(name, type);
            _contextMessages.Add(type, new BegunContextMessage(type));
        }
    }
}
