using System;
using System.Collections.Generic;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices;

/// <summary>
/// Represents a serializable version of a searched <see cref="WorkflowUser"/>.
/// </summary>
[MemberwiseSerializable]
[PrimitiveSerializable]
[Serializable]
public class WorkflowUserProxy
{
    private string qualifiedName;
    private string displayName;
    /// <summary>
    /// Left null until the first SetProperty call, so instances without extra properties allocate
    /// no dictionary.
    /// </summary>
    private Dictionary<string, string> otherProperties;
    private bool isGroup = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowUserProxy" /> class with no properties.
    /// </summary>
    public WorkflowUserProxy()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkflowUserProxy" /> class.
    /// </summary>
    /// <param name="qualifiedName">The qualified name.</param>
    /// <param name="displayName">The display name.</param>
    /// <param name="isGroup">True if this is a group, false otherwise.</param>
    public WorkflowUserProxy(string qualifiedName,  string displayName,  bool isGroup)
    {
        this.qualifiedName = qualifiedName;
        this.displayName = displayName;
        this.isGroup = isGroup;
    }

    /// <summary>
    /// Gets or sets the qualified name for this user.
    /// </summary>
    public string QualifiedName
    {
        get
        {
            return this.qualifiedName;
        }

        set
        {
            this.qualifiedName = value;
        }
    }

    /// <summary>
    /// Gets or sets the displayed name for this user.
    /// </summary>
    public string DisplayName
    {
        get
        {
            return this.displayName;
        }

        set
        {
            this.displayName = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this is a group or just an user.
    /// </summary>
    public bool IsGroup
    {
        get
        {
            return this.isGroup;
        }

        set
        {
            this.isGroup = value;
        }
    }

    /// <summary>
    /// Gets the value of a property of this instance
    /// </summary>
    /// <param name="name">The name of the property.</param>
    /// <returns>Returns <see cref="string.Empty"/> if the property does not exists. Returns the property value otherwise.</returns>
    public string GetProperty(string name)
    {
        // A missing property and an empty value both come back as an empty string, so callers
        // cannot tell them apart.
        if (this.otherProperties == null || !this.otherProperties.ContainsKey(name))
        {
            return string.Empty;
        }

        return this.otherProperties[name];
    }

    /// <summary>
    /// Sets the value of a property of this instance.
    /// </summary>
    /// <param name="name">The name of the property.</param>
    /// <param name="value">The value of the property.</param>
    public void SetProperty(string name, string value)
    {
        if (this.otherProperties == null)
        {
            this.otherProperties = new Dictionary<string, string>();
        }

        this.otherProperties[name] = value;
    }

    /// <summary>
    /// Formats the value of the current instance using the specified format.
    /// </summary>
    /// <returns>If the display name is not empty, then the display name; Otherwise this only contains the account name of <see cref="WorkflowUserProxy.QualifiedName"/>.</returns>
    public override string ToString()
    {
        if (!string.IsNullOrEmpty(this.displayName))
        {
            return this.displayName;
        }

        // Falls back to only the account part derived from the qualified name, not the whole name.
        return WorkflowUserProvider.GetAccountName(this.qualifiedName);
    }

    /// <summary>
    /// Creates the workflow user proxy.
    /// </summary>
    /// <param name="qualifiedName">Name of the qualified.</param>
    /// <param name="display">The display.</param>
    /// <param name="isGroup">if set to <c>true</c> [is group].</param>
    /// <returns>Returns the workflow user proxy object.</returns>
    public static WorkflowUserProxy Create(string qualifiedName, string display, bool isGroup)
    {
        return new WorkflowUserProxy(qualifiedName, display, isGroup);
    }

    /// <summary>
    /// Creates the <see cref="TrusteeSearchResultData"/> from an proxy object.
    /// </summary>
    /// <returns>The <see cref="TrusteeSearchResultData"/> from an proxy object</returns>
    public TrusteeSearchResultData CreateDownloadData()
    {
        TrusteeSearchResultData downLoadData = new TrusteeSearchResultData();
        downLoadData.DisplayName = this.DisplayName;
        downLoadData.QualifiedName = this.QualifiedName;
        downLoadData.IsGroup = this.isGroup;
        if (this.otherProperties != null)
        {
            // Copied so that later SetProperty calls do not change data that was already handed
            // out; Properties is left unset when there are no extra properties.
            downLoadData.Properties = new Dictionary<string, string>(this.otherProperties);
        }

        return downLoadData;
    }
}
