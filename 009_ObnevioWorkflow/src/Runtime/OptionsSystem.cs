using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The options of the server and of each workflow.
    /// </summary>
    public interface IOptionsSystem
    {
        object GetServerOption(WorkflowServerOptionType optionType);

        object GetWorkflowOption(int workflowId, WorkflowServerOptionType optionType, bool returnDefault);

        bool GetGlobalLocalWorkflowOptionFlag(int workflowId, WorkflowServerOptionType optionType);

        T GetServerOption<T>(WorkflowServerOptionType optionType);

        T GetWorkflowOption<T>(int workflowId, WorkflowServerOptionType optionType);
    }

    /// <summary>
    /// The options system: the server options (their defaults and conversions come from the
    /// option's attribute), the workflow options that override them, and the external objects,
    /// all kept in the workflow database. Server option values are cached unless the option's
    /// attribute says not to.
    /// </summary>
    public class OptionsSystem : WorkflowSubsystem, IOptionsSystem
    {
        private readonly Dictionary<WorkflowServerOptionType, object> cache = new Dictionary<WorkflowServerOptionType, object>();

        /// <summary>Raised when a server option is given a new value.</summary>
        public event Action<WorkflowServerOptionType, object> ServerOptionChanged;

        /// <summary>The option's value, else its default.</summary>
        public object GetServerOption(WorkflowServerOptionType optionType)
        {
            object value;
            lock (this.cache)
            {
                if (this.cache.TryGetValue(optionType, out value))
                    return value;
            }
            WorkflowServerOptionAttribute attribute = GetAttribute(optionType);
            string text;
            using (ServerOptionHelper helper = new ServerOptionHelper())
                text = helper.GetServerOptionValue(RowName(attribute, optionType));
            value = Convert(attribute, text);
            if (attribute == null || attribute.CacheValue)
            {
                lock (this.cache)
                    this.cache[optionType] = value;
            }
            return value;
        }

        public void SetServerOption(WorkflowServerOptionType optionType, object value)
        {
            WorkflowServerOptionAttribute attribute = GetAttribute(optionType);
            using (ServerOptionHelper helper = new ServerOptionHelper())
                helper.SetServerOptionValue(RowName(attribute, optionType), attribute != null ? attribute.ConvertToString(value) : System.Convert.ToString(value));
            lock (this.cache)
                this.cache.Remove(optionType);
            Action<WorkflowServerOptionType, object> changed = this.ServerOptionChanged;
            if (changed != null)
                changed(optionType, this.GetServerOption(optionType));
        }

        /// <summary>
        /// The workflow's own value of the option; without one, the option's default when
        /// returnDefault is set, else null.
        /// </summary>
        public object GetWorkflowOption(int workflowId, WorkflowServerOptionType optionType, bool returnDefault)
        {
            WorkflowServerOptionAttribute attribute = GetAttribute(optionType);
            string text;
            using (ServerOptionHelper helper = new ServerOptionHelper())
                text = helper.GetWorkflowOptionValue(workflowId, RowName(attribute, optionType));
            if (text == null && !returnDefault)
                return null;
            return Convert(attribute, text);
        }

        public void SetWorkflowOption(int workflowId, WorkflowServerOptionType optionType, object value)
        {
            WorkflowServerOptionAttribute attribute = GetAttribute(optionType);
            using (ServerOptionHelper helper = new ServerOptionHelper())
                helper.SetWorkflowOptionValue(workflowId, RowName(attribute, optionType), attribute != null ? attribute.ConvertToString(value) : System.Convert.ToString(value));
        }

        public T GetServerOption<T>(WorkflowServerOptionType optionType)
        {
            return (T)this.GetServerOption(optionType);
        }

        /// <summary>The workflow's own value of the option, else its default.</summary>
        public T GetWorkflowOption<T>(int workflowId, WorkflowServerOptionType optionType)
        {
            return (T)this.GetWorkflowOption(workflowId, optionType, true);
        }

        /// <summary>True when the flag is set for the server or for the workflow.</summary>
        public bool GetGlobalLocalWorkflowOptionFlag(int workflowId, WorkflowServerOptionType optionType)
        {
            return (bool)this.GetServerOption(optionType) || (bool)this.GetWorkflowOption(workflowId, optionType, true);
        }

        public ExternalObjectData[] GetAllExternalObjects(WorkflowExternalObjectType type)
        {
            return this.GetAllExternalObjects(type, false);
        }

        public ExternalObjectData[] GetAllExternalObjects(WorkflowExternalObjectType type, bool loadValues)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
                return helper.GetAllUserOptionsInfo(type, loadValues).ToArray();
        }

        /// <summary>The external object of the id, or null; throwIfMissing makes a missing one an error.</summary>
        public ExternalObjectData GetExternalObject(int id, bool loadValue, bool throwIfMissing)
        {
            ExternalObjectData data;
            using (ServerOptionHelper helper = new ServerOptionHelper())
                data = helper.GetExternalObject(id, loadValue);
            if (data == null && throwIfMissing)
                throw WER.NewKeyNotFoundException(id);
            return data;
        }

        public ExternalObjectData GetExternalObject(string name, WorkflowExternalObjectType type, bool loadValue)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
                return helper.GetExternalObject(name, type, loadValue);
        }

        public string GetExternalObjectXml(string name, WorkflowExternalObjectType type)
        {
            return this.GetExternalObjectXml(name, type, false);
        }

        /// <summary>The value of the external object of the name and type; null when there is none, or with ignoreDisabled when it is disabled.</summary>
        public string GetExternalObjectXml(string name, WorkflowExternalObjectType type, bool ignoreDisabled)
        {
            ExternalObjectData data = this.GetExternalObject(name, type, true);
            return data == null || (ignoreDisabled && data.HasOption(WorkflowExternalObjectOptions.Disabled)) ? null : data.Value;
        }

        public string GetExternalObjectXml(int id, bool ignoreDisabled)
        {
            ExternalObjectData data = this.GetExternalObject(id, true, false);
            return data == null || (ignoreDisabled && data.HasOption(WorkflowExternalObjectOptions.Disabled)) ? null : data.Value;
        }

        public int SetExternalObject(ExternalObjectData data)
        {
            return this.SetExternalObject(data, true);
        }

        /// <summary>Adds or changes the object, its value only when saveValue is set; gives its id.</summary>
        public int SetExternalObject(ExternalObjectData data, bool saveValue)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
                return helper.SetExternalObject(data, saveValue);
        }

        public void SetExternalObjectXml(int id, string value)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
                helper.SetExternalObjectValue(id, value);
        }

        public void DeleteExternalObject(int id)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
                helper.DeleteExternalObject(id);
        }

        private static WorkflowServerOptionAttribute GetAttribute(WorkflowServerOptionType optionType)
        {
            return AttributeHelper.GetEnumValueAttribute<WorkflowServerOptionAttribute>(optionType);
        }

        private static string RowName(WorkflowServerOptionAttribute attribute, WorkflowServerOptionType optionType)
        {
            return attribute != null ? attribute.GetRowName(optionType) : optionType.ToString();
        }

        /// <summary>The stored text as the option's type; null text gives the default.</summary>
        private static object Convert(WorkflowServerOptionAttribute attribute, string text)
        {
            if (attribute == null)
                return text;
            return text == null ? attribute.GetDefaultValue() : attribute.ConvertFromString(text);
        }
    }
}
