using System;
using System.Collections.Generic;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.Exchange
{
    //Use this attribute on enums to specify which objects to find choice values in, along with relevant flags
    //You can add more flags to ExchangeItemFieldFlags or more properties to this attribute if needed

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ExchangeItemFieldInfoAttribute : System.Attribute
    {
        /// <summary>
        /// Represents the enum type of the value of the field we're creating
        /// If this is placed on an object type, this corresponds to the ExchangeItemFieldType used
        /// If this is placed on a property, and the value cannot be corresponded to by a specific 
        /// enum, use an enum flagged as None instead.
        /// </summary>
        public ExchangeItemFieldType FieldType { get; set; }
        /// <summary>
        /// Display pairs for an enum ObjectType: the key is the enum member name, and the text is
        /// its display name, or the member name when none is set. Any other type, or null, gives
        /// null.
        /// </summary>
        public System.Collections.Generic.List<Display<string> > ChoiceValues
        {
            get
            {
                if(ObjectType == null)
                {
                    return null;
                }
                // Checks the direct base type, which is System.Enum for every enum type.
                if(ObjectType.BaseType == typeof(Enum))
                {
                    List<Display<string>> toReturn = new List<Display<string>>();
                    string displayString;
                    foreach( var value in Enum.GetValues(ObjectType) )
                    {
                        displayString = AttributeHelper.GetDisplayName(ObjectType,value);
                        displayString = (string.IsNullOrEmpty(displayString)) ? value.ToString() : displayString;
                        toReturn.Add( new Display<string>( value.ToString(), displayString ) );
                    }
                    return toReturn;
                }
                return null;
            }
        }
        public bool IsRequired
        {
            // HasFlag boxes its argument; it is true when the Required bit is set, even alongside
            // other flags.
            get{ return Flags.HasFlag(ExchangeItemFieldFlags.Required); }
        }
        public bool IsImportant
        {
            get{ return Flags.HasFlag(ExchangeItemFieldFlags.Important); }
        }
        /// <summary>
        /// Type of object choices should be pulled from (can be enum, any others if needed)
        /// </summary>
        public Type ObjectType { get; set; }
        public ExchangeItemFieldFlags Flags{ get; set; }
        public ExchangeItemFieldInfoAttribute( ExchangeItemFieldType type )
        {
            // FieldType and Flags are set in every constructor, but ObjectType is set only by the
            // three-argument form, so ChoiceValues is null otherwise.
            Flags = ExchangeItemFieldFlags.None;
            FieldType = type;
        }
        /// <summary>
        /// Constructor for when you want to specify flags.
        /// </summary>
        public ExchangeItemFieldInfoAttribute( ExchangeItemFieldType type, ExchangeItemFieldFlags flags )
        {
            FieldType = type;
            Flags = flags;
        }
        public ExchangeItemFieldInfoAttribute(ExchangeItemFieldType type, Type objectType, ExchangeItemFieldFlags flags = ExchangeItemFieldFlags.None)
        {
            this.Flags = flags;
            this.FieldType = type;
            this.ObjectType = objectType;
        }
    }
}
