using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// What an activity can bind to: the values of the activities that run before it, offered by
    /// their properties marked BindingSource and by IManageBindingSources; the tree of those
    /// activities; and the checks of the bindings an activity holds.
    /// </summary>
    public static class ActivityBindingUtil
    {
        /// <summary>What a checked binding stands for, named in its messages.</summary>
        public enum BindingTypeForValidationMessage
        {
            None,
            Unknown,
            Boolean,
            CookieJar,
            Email,
            Entry,
            EntryBinding,
            EntryIterator,
            ExchangeItem,
            File,
            ImplementationWording,
            InputToken,
            List,
            Participant,
            ProcessStep,
            Properties,
            Rows,
            WorkflowFile,
            WorkflowFileData,
        }

        /// <summary>An activity that offers values to bind to beyond its BindingSource properties.</summary>
        public interface IManageBindingSources
        {
            /// <summary>The properties whose changes change the values offered.</summary>
            ReadOnlyCollection<string> GetDependentProperties();

            void ManageBindings(IList<BindablePropertyInfo> bindings, ManageBindingsContext context);
        }

        /// <summary>A value of an activity that can be bound to.</summary>
        public class BindablePropertyInfo
        {
            public BindablePropertyInfo(string name, string displayName, string description, bool visibleToChildrenOnly, bool isMember, Type type)
            {
                this.Name = name;
                this.DisplayName = displayName;
                this.Description = description;
                this.VisibleToChildrenOnly = visibleToChildrenOnly;
                this.IsMember = isMember;
                this.Type = type;
            }

            public string Name { get; private set; }

            public string DisplayName { get; private set; }

            public string Description { get; private set; }

            public bool VisibleToChildrenOnly { get; private set; }

            public bool IsMember { get; private set; }

            public Type Type { get; private set; }
        }

        /// <summary>The activity asking for values to bind to, and the types it accepts (all when empty).</summary>
        public class ManageBindingsContext
        {
            public ManageBindingsContext(IActivityProxyEx context, IList<Type> bindingTypes)
            {
                this.Context = context;
                this.BindingTypes = new ReadOnlyCollection<Type>(bindingTypes ?? new Type[0]);
            }

            public IActivityProxyEx Context { get; private set; }

            public ReadOnlyCollection<Type> BindingTypes { get; private set; }
        }

        /// <summary>An activity in the tree of those an activity can bind to.</summary>
        public class ActivityBindingNode
        {
            public ActivityBindingNode(IActivityProxyEx activity)
            {
                this.Activity = activity;
                this.Children = new List<ActivityBindingNode>();
            }

            public IActivityProxyEx Activity { get; private set; }

            public List<ActivityBindingNode> Children { get; private set; }

            /// <summary>The values of the activity that can be bound to.</summary>
            public List<BindablePropertyInfo> Properties { get; internal set; }
        }

        /// <summary>The values of the activity that the context can bind to, of the types given (all when empty).</summary>
        public static List<BindablePropertyInfo> GetBindableProperties(IActivityProxyEx activity, IActivityProxyEx context, IList<Type> types)
        {
            List<BindablePropertyInfo> all = new List<BindablePropertyInfo>();
            foreach (PropertyInfo property in activity.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                BindingSourceAttribute source = (BindingSourceAttribute)Attribute.GetCustomAttribute(property, typeof(BindingSourceAttribute), true);
                if (source == null || !source.IsMember || (activity as ActivityProxyEx)?.IsBindingAllowed(property.Name) == false)
                    continue;
                PropertyDescriptor descriptor = TypeDescriptor.GetProperties(activity)[property.Name];
                all.Add(new BindablePropertyInfo(property.Name, descriptor == null ? property.Name : descriptor.DisplayName,
                    descriptor == null ? null : descriptor.Description, source.VisibleToChildrenOnly, true, property.PropertyType));
            }
            ManageBindingsContext manageContext = new ManageBindingsContext(context, types);
            IManageBindingSources manager = activity as IManageBindingSources;
            if (manager != null)
                manager.ManageBindings(all, manageContext);
            return all.FindAll(p => (!p.VisibleToChildrenOnly || IsAncestor(activity, context))
                && (manageContext.BindingTypes.Count == 0 || Exists(manageContext.BindingTypes, t => t.IsAssignableFrom(p.Type))));
        }

        /// <summary>The values of the activities before the context that it can bind to, nearest last.</summary>
        public static List<ActivityBindingProxy> GetBindingSources(IActivityProxyEx context, IList<Type> types)
        {
            List<ActivityBindingProxy> found = new List<ActivityBindingProxy>();
            foreach (IActivityProxyEx activity in ActivitiesBefore(context))
                foreach (BindablePropertyInfo property in GetBindableProperties(activity, context, types))
                    found.Add(new ActivityBindingProxy(activity, property.Name));
            return found;
        }

        /// <summary>
        /// The activities before the proxy, as they nest from the root; with types given, only those
        /// offering values of the types (or holding such activities). Null when there are none.
        /// </summary>
        public static ActivityBindingNode GetActivityBindingTree(IActivityProxyEx proxy, Type[] types)
        {
            if (proxy == null || proxy.RootActivity == null)
                return null;
            HashSet<IActivityProxyEx> before = new HashSet<IActivityProxyEx>(ActivitiesBefore(proxy));
            return MakeNode(proxy.RootActivity, proxy, types, before);
        }

        /// <summary>A binding of the property to the nearest value before the proxy that fits it; null when there is none.</summary>
        public static ActivityBindingProxy GetMostInScopeBindingTarget(IActivityProxyEx proxy, string propertyName)
        {
            List<ActivityBindingProxy> sources = GetBindingSources(proxy, BindingTypes(proxy, propertyName));
            return sources.Count == 0 ? null : sources[sources.Count - 1];
        }

        public static IEnumerable<string> ValidateBindings(ISupportBindingValidation proxy, string propertyName)
        {
            return ValidateBindings(proxy, propertyName, BindingTypeForValidationMessage.Unknown);
        }

        /// <summary>
        /// Messages for each binding of the property whose value is no longer offered before the
        /// activity (its activity removed, moved after it or no longer giving it), or is of a type
        /// the property does not take.
        /// </summary>
        public static IEnumerable<string> ValidateBindings(ISupportBindingValidation proxy, string propertyName, BindingTypeForValidationMessage bindingType)
        {
            List<string> messages = new List<string>();
            IActivityProxyEx activity = proxy as IActivityProxyEx;
            ActivityBindingProxy[] bindings = proxy.GetBindings(propertyName);
            if (activity == null || bindings == null)
                return messages;
            Type[] types = proxy.GetBindingTypes(propertyName) ?? new Type[0];
            List<ActivityBindingProxy> inScope = GetBindingSources(activity, new Type[0]);
            string what = Describe(activity, propertyName, bindingType);
            foreach (ActivityBindingProxy binding in bindings)
            {
                if (binding == null || string.IsNullOrEmpty(binding.BoundProperty))
                    continue;
                if (!inScope.Exists(b => b.BoundActivity == binding.BoundActivity && b.BoundProperty == binding.BoundProperty))
                    messages.Add(string.Format("{0}: {1} is not available to this activity.", what, binding.GetSummary()));
                else if (types.Length > 0 && binding.BoundActivityProxy != null && !Array.Exists(types, t => t.IsAssignableFrom(TypeOf(binding))))
                    messages.Add(string.Format("{0}: {1} is not of a type that can be used here.", what, binding.GetSummary()));
            }
            return messages;
        }

        private static Type TypeOf(ActivityBindingProxy binding)
        {
            foreach (BindablePropertyInfo property in GetBindableProperties(binding.BoundActivityProxy, null, null))
                if (property.Name == binding.BoundProperty)
                    return property.Type;
            return binding.GetBoundPropertyType();
        }

        private static string Describe(IActivityProxyEx activity, string propertyName, BindingTypeForValidationMessage bindingType)
        {
            if (bindingType != BindingTypeForValidationMessage.None && bindingType != BindingTypeForValidationMessage.Unknown)
                return bindingType.ToString();
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(activity)[propertyName];
            return descriptor == null ? propertyName : descriptor.DisplayName;
        }

        private static Type[] BindingTypes(IActivityProxyEx proxy, string propertyName)
        {
            ISupportBindingValidation validation = proxy as ISupportBindingValidation;
            if (validation != null)
                return validation.GetBindingTypes(propertyName) ?? new Type[0];
            PropertyInfo property = ActivityProxyEx.GetPropertyInfo(proxy.GetType(), propertyName);
            return property == null ? new Type[0] : new[] { property.PropertyType };
        }

        private static ActivityBindingNode MakeNode(IActivityProxyEx activity, IActivityProxyEx proxy, Type[] types, HashSet<IActivityProxyEx> before)
        {
            ActivityBindingNode node = new ActivityBindingNode(activity);
            node.Properties = before.Contains(activity) ? GetBindableProperties(activity, proxy, types) : new List<BindablePropertyInfo>();
            ICompositeActivityProxyEx composite = activity as ICompositeActivityProxyEx;
            if (composite != null && composite.Children != null)
                foreach (IActivityProxyEx child in composite.Children)
                {
                    ActivityBindingNode childNode = MakeNode(child, proxy, types, before);
                    if (childNode != null)
                        node.Children.Add(childNode);
                }
            bool offers = types == null ? before.Contains(activity) : node.Properties.Count > 0;
            return offers || node.Children.Count > 0 ? node : null;
        }

        /// <summary>The activities that run before the context: those earlier in the tree, its ancestors included.</summary>
        private static List<IActivityProxyEx> ActivitiesBefore(IActivityProxyEx context)
        {
            List<IActivityProxyEx> before = new List<IActivityProxyEx>();
            if (context == null || context.RootActivity == null)
                return before;
            foreach (IActivityProxyEx activity in ActivityProxyEx.GetDescendants(context.RootActivity, true))
            {
                if (activity == context)
                    break;
                before.Add(activity);
            }
            return before;
        }

        private static bool IsAncestor(IActivityProxyEx ancestor, IActivityProxyEx activity)
        {
            return activity == null || ProxyTokenService.IsInside(activity, ancestor);
        }

        private static bool Exists(IEnumerable<Type> types, Predicate<Type> match)
        {
            foreach (Type type in types)
                if (match(type))
                    return true;
            return false;
        }
    }
}
