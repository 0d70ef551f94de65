using System;
using LFSO83Lib;
namespace Obnevio.Connection.Lfso.LFSO83
{
  /// <summary> <para>Represents a template field </para> 
  /// </summary>
  internal sealed class LFTemplateField83 : LFTemplateField
  {
    /// <summary>
    /// Constructs an LFTemplateField83 object given an ILFTemplateField object and the LFConnection that was used to retrieve the ILFTemplateField object from the repository.
    /// </summary>
    /// <param name="templateField"></param>
    /// <param name="conn"></param>
    public LFTemplateField83(LFSO83Lib.ILFTemplateField templateField, LFConnection conn)
      : base(templateField, conn)
    {
    }
    /// <summary>The underlying ILFTemplateField object.</summary>
    private LFSO83Lib.ILFTemplateField LFSO
    {
      // The cast assumes the base class was given an ILFTemplateField; any other backing object
      // fails here with an InvalidCastException on first use.
      get
      {
        return (LFSO83Lib.ILFTemplateField)BackingObject;
      }
    }

    /// <summary>Gets the number of items in the drop-down list</summary>
    public override int Count
    {
      get
      {
        return LFSO.Count;
      }
    }

    /// <summary>Gets the default value of the template field</summary>
    public override object Default
    {
      get
      {
        return LFSO.Default;
      }
    }

    /// <summary>Gets the ID of the template field</summary>
    public override int ID
    {
      get
      {
        return LFSO.ID;
      }
    }

    /// <summary>Indicates that the template field is allowed to have multiple values (Array)</summary>
    public override bool MultiValued
    {
      get
      {
        return LFSO.MultiValued;
      }
      set
      {
        LFSO.MultiValued = value;
      }
    }

    /// <summary>Gets or sets the name of the template field</summary>
    public override string Name
    {
      get
      {
        return LFSO.Name;
      }
      set
      {
        LFSO.Name = value;
      }
    }

    /// <summary>Gets or sets the regular expression that, when set, will match all valid values of the template field</summary>
    public override string Regex
    {
      get
      {
        return LFSO.Regex;
      }
      set
      {
        LFSO.Regex = value;
      }
    }

    /// <summary>Gets or sets the error to display to the user when a value entered into the control field does not meet the regular expression for the field</summary>
    public override string RegexError
    {
      get
      {
        return LFSO.RegexError;
      }
      set
      {
        LFSO.RegexError = value;
      }
    }

    /// <summary>Indicates that the template field is required</summary>
    public override bool Required
    {
      get
      {
        return LFSO.Required;
      }
      set
      {
        LFSO.Required = value;
      }
    }

    /// <summary>Gets or sets the maximum allowed length of the template field value.</summary>
    public override int Size
    {
      get
      {
        return LFSO.Size;
      }
      set
      {
        LFSO.Size = value;
      }
    }

    /// <summary> <para>Updates information about a template field (such as its data type), if it has changed since the ILFTemplateField object was retrieved from the repository</para> <para> </para> </summary>
    /// <returns>None</returns>
    public override void Update()
    {
      LFSO.Update();
    }

    /// <summary>Gets or sets the data type of the template field, which specifies what kind of data the template field can apply</summary>
    public override LFFieldType Type
    {
      get
      {
        // The COM field type is mapped to the library-neutral LFFieldType on read and mapped back
        // on write, so callers never see the COM enum.
        return Enum83.ParseFieldType(LFSO.Type);
      }
      set
      {
        LFSO.Type = Enum83.ToLFSO83(value);
      }
    }
     
    /// <summary> <para>Appends a value to the end of the drop-down list in a template field</para> <para> </para> </summary>
    /// <param name="newVal">Specifies the value to be added to the drop-down list.</param>
    /// <returns>None</returns>
    public override void Append (string newVal)
    {
     // Appends to the drop-down list held by the COM object; Count reflects the new item
     // afterwards.
     LFSO.Append(newVal);
    }
    
     /// <summary> <para>Gets the value at one index of the drop-down list in a template field</para> <para> </para> </summary>
    /// <param name="index">Specifies the position of a value in a drop-down list.</param>
    /// <returns></returns>
    public override string this[int index]
    {
        get
        {
          // The index is passed straight to the COM indexer with no range check, so an out-of-range
          // index surfaces as whatever error the COM object raises.
          return LFSO[index];
        }
        /// <summary>Sets the value at one position of the drop-down list in a template field</summary>
        set
        {
          LFSO[index] = value;
        }
    }
     
     /// <summary> <para>Specifies whether a value conforms to the regular expression that generated the calling ILFTemplateField object</para> <para> </para> </summary>
    /// <param name="stringToValidate">[in] Specifies the value to be validated against the regular expression</param>
    /// <returns>Specifies whether the value conforms to the regular expression that generated the calling ILFTemplateField object. True indicates that the string conforms to the regular expression. False indicates that the string does not conform to the regular expression.</returns>
    public override bool  ValidateRegex (string stringToValidate)
    {
      return LFSO.ValidateRegex(stringToValidate);
     }

    /// <summary>
    /// Empties the whole drop-down list, leaving Count at zero.
    /// </summary>
    public override void ClearList()
    {
      LFSO.ClearDropDownList();
    }

    /// <summary> <para>Removes one value from the drop-down list in a template field</para> <para> </para> </summary>
    /// <param name="index">Specifies the position of a value in a drop-down list.</param>
    /// <returns></returns>
    public override void RemoveListItem(int index)
    {
      // Removing an entry shifts the positions of the entries after it, so indexes read before the
      // call may point at different values afterwards.
      LFSO.RemoveDropDownListEntry(index);
    }

    /// <summary> <para>Deletes the template field, if the calling API user is permitted to do so</para> <para> </para> </summary>
    /// <returns>None</returns>
    public override void Delete()
    {
      LFSO.Delete();
    }
    
     /// <summary> <para>Adds a template field to an existing Obnevio repository. Template fields can be assigned to entries to store and display metadata. After creating the template field, it must be associated with a named template, which in turn can be applied to entries.</para> <para>The repository's LFDatabase object is passed to the underlying call.</para> <para> </para> </summary>
     /// <param name="name">Specifies the name of the template field to be created.</param>
     /// <param name="fieldType">Specifies the data type of the template field.</param>
     /// <param name="autoRename">Set whether the template field should automatically be renamed if the name provided is already in use.</param>
     /// <returns>None</returns>
    public override void Create(string name, LFFieldType fieldType, bool autoRename)
    {
      // The repository's backing object must be the COM LFDatabase; the cast fails if the
      // connection was opened through another library.
      LFSO83Lib.LFDatabase db = (LFSO83Lib.LFDatabase)Connection.Repository.BackingObject ;
     // The field type is converted to the COM enum before the call, and autoRename decides whether
     // a name already in use is renamed rather than rejected.
     LFSO.Create (db, name, Enum83.ToLFSO83(fieldType),autoRename);
     }
  }
}
