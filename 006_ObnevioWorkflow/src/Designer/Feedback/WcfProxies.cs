namespace Obnevio.Workflow.Designer.Feedback {
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfString", Namespace="http://tempuri.org/", ItemName="string")]
    internal class ArrayOfString : System.Collections.Generic.List<string> {
    }

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
	[System.SerializableAttribute()]
	[System.Runtime.Serialization.DataContractAttribute(Name="FeedbackInput", Namespace="http://tempuri.org/")]
	internal partial class FeedbackInput : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
		
		[System.NonSerializedAttribute()]
		private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
		
		[System.Runtime.Serialization.OptionalFieldAttribute()]
		private string CommentsField;
		
		[System.Runtime.Serialization.OptionalFieldAttribute()]
		private string ProgramField;
		
		[System.Runtime.Serialization.OptionalFieldAttribute()]
		private byte[] ImageDataField;
		
		[System.Runtime.Serialization.OptionalFieldAttribute()]
		private ArrayOfString PropertyKeysField;
		
		[System.Runtime.Serialization.OptionalFieldAttribute()]
		private ArrayOfString PropertyValuesField;
		
		[System.ComponentModel.Browsable(false)]
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
			get {
				return this.extensionDataField;
			}
			set {
				this.extensionDataField = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
		internal string Comments {
			get {
				return this.CommentsField;
			}
			set {
				if ((object.ReferenceEquals(this.CommentsField, value) != true)) {
					this.CommentsField = value;
					this.RaisePropertyChanged("Comments");
				}
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
		internal string Program {
			get {
				return this.ProgramField;
			}
			set {
				if ((object.ReferenceEquals(this.ProgramField, value) != true)) {
					this.ProgramField = value;
					this.RaisePropertyChanged("Program");
				}
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
		internal byte[] ImageData {
			get {
				return this.ImageDataField;
			}
			set {
				if ((object.ReferenceEquals(this.ImageDataField, value) != true)) {
					this.ImageDataField = value;
					this.RaisePropertyChanged("ImageData");
				}
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
		internal ArrayOfString PropertyKeys {
			get {
				return this.PropertyKeysField;
			}
			set {
				if ((object.ReferenceEquals(this.PropertyKeysField, value) != true)) {
					this.PropertyKeysField = value;
					this.RaisePropertyChanged("PropertyKeys");
				}
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
		internal ArrayOfString PropertyValues {
			get {
				return this.PropertyValuesField;
			}
			set {
				if ((object.ReferenceEquals(this.PropertyValuesField, value) != true)) {
					this.PropertyValuesField = value;
					this.RaisePropertyChanged("PropertyValues");
				}
			}
		}
		
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		protected void RaisePropertyChanged(string propertyName) {
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if ((propertyChanged != null)) {
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
