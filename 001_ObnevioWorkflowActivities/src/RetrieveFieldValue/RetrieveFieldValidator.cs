namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    public class RetrieveFieldValidator : LFValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            // Call base behavior first.
            base.Validate(context);

            // exit if the validation isn't for this activity
            if (context.Proxy as RetrieveFieldValueActivityProxy == null)
            {
                return;
            }

            var retrieveFieldValueActivity = (RetrieveFieldValueActivityProxy)context.Proxy;

            foreach (FieldNameInformation fieldInfo in retrieveFieldValueActivity.FieldNames)
            {
                // Enough info to report the error
                SetAction(context.Form, MetadataType.Field, fieldInfo.Field);

                // Get the field so we have a cached reference to it
                var field = ValidationCacheHelper.GetField(fieldInfo.Field, context.ConnectionProfile, context.Proxy, context.Cache);

                if (field is MetadataValidationError validationFieldError)
                {
                    AddError(validationFieldError, context);
                }
            }
        }
    }
}
