/*
 * Reflection-driven service container that contexts derive from. Build collects the types of this
 * object's fields marked [Inject], after any types added by Register, and creates one Service of
 * each type; it does not assign them to the fields. Resolve fills the [Inject] properties and
 * fields on a target by asking App for a service of the exact type across all active contexts. App
 * calls Build, then Resolve on the context and its services, then Begin; End tears the services
 * down.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Core {
    /// <summary>
    /// Marks the fields that Build turns into services and the members that Resolve fills.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute {
    }

    public class Container {

        protected List<Type> _types = new List<Type>();
        protected List<Service> _controllers = new List<Service>();

        public Container() {
        }

        public Service FindController(Type type) {
            foreach (var controller in _controllers) {
                // Exact type match: a member typed as a base class or interface is not filled by a
                // derived service.
                if (controller.GetType().Equals(type))
                    return controller;
            }

            return null;
        }

        public virtual void Build() {
            FieldInfo[] fields = GetType().GetFields(
                BindingFlags.Static |
                BindingFlags.NonPublic |
                BindingFlags.Public |
                BindingFlags.Instance);
                
            foreach (FieldInfo fieldInfo in fields)
            {
                object[] attrs = fieldInfo.GetCustomAttributes(typeof(InjectAttribute), true);
                // A type listed twice, whether through Register or two fields, gets two instances,
                // and lookups return the first.
                if (attrs.Length > 0)
                    _types.Add(fieldInfo.FieldType);
            }

            foreach (var type in _types) {
                // Each type must derive from Service and have a public parameterless constructor,
                // or CreateInstance or the cast throws.
                Service instance = (Service)Activator.CreateInstance(type);
                _controllers.Add(instance);
            }
        }

        public void Resolve() {
            foreach (Service service in _controllers) {
                Resolve(service);
            }
        }

        public virtual void Begin() {
            foreach (var controller in _controllers) {
                controller.Begin();
            }
        }

        public virtual void End() {
            FieldInfo[] fields = GetType().GetFields(
                BindingFlags.Static |
                BindingFlags.NonPublic |
                BindingFlags.Public |
                BindingFlags.Instance);
                
            foreach (FieldInfo fieldInfo in fields)
            {
                object[] attrs = fieldInfo.GetCustomAttributes(typeof(InjectAttribute), true);
                // Clears the [Inject] fields before the services end, so the context no longer
                // holds them.
                if (attrs.Length > 0)
                    fieldInfo.SetValue(this, null);
            }
            for (int i = 0; i < _controllers.Count; i++) {
                // Exceptions from End are swallowed so that one failing service does not keep the
                // rest from ending and being disposed.
                try {
                    _controllers[i].End();
                }
                catch (Exception) {
                }
            }
            for (int i = 0; i < _controllers.Count; i++) {
                // Each slot is set to null after Dispose, so the list keeps its length.
                _controllers[i].Dispose();
                _controllers[i] = null;
            }
            GC.Collect();
        }

        public void Resolve(object to) {
            if (to.Equals(null)) return;
            PropertyInfo[] properties = to.GetType().GetProperties(
                BindingFlags.Static |
                BindingFlags.NonPublic |
                BindingFlags.Public |
                BindingFlags.Instance);
                
            foreach (PropertyInfo propertyInfo in properties)
            {
                object[] attrs = propertyInfo.GetCustomAttributes(typeof(InjectAttribute), true);
                if (attrs.Length > 0)
                    InjectTo(to, propertyInfo);
            }
            
            FieldInfo[] fields = to.GetType().GetFields(
                BindingFlags.Static |
                BindingFlags.NonPublic |
                BindingFlags.Public |
                BindingFlags.Instance);
                
            foreach (FieldInfo fieldInfo in fields)
            {
                object[] attrs = fieldInfo.GetCustomAttributes(typeof(InjectAttribute), true);
                if (attrs.Length > 0)
                    InjectTo(to, fieldInfo);
            }
        }

        protected void Register<T>() where T : Service {
            _types.Add(typeof(T));
        }

        private void InjectTo(object to, PropertyInfo property) {
            Type type = property.PropertyType;
            var service = App.Instance.FindController(type);

            // When no active context has a matching service, the member is left unchanged and no
            // error is raised.
            if (service != null) {
                property.SetValue(to, service, null);
            }
        }

        private void InjectTo(object to, FieldInfo field) {
            Type type = field.FieldType;
            var service = App.Instance.FindController(type) ;
            
            if (service != null) {
                field.SetValue(to, service);
            }
        }
    }

    public abstract class Context : Container {
        public string ContextName;

        /// <summary>
        /// App creates contexts through Activator, so subclasses need a public parameterless
        /// constructor.
        /// </summary>
        protected Context() {
        }
    }
}
