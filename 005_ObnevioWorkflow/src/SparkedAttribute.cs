/*
 * Declares an attribute that takes any number of message strings and keeps none of them.
 */
namespace Obnevio.Workflow
{
    using System;

    public class SparkedAttribute : Attribute
    {
        /// <summary>
        /// The messages are not stored, so reflection on this attribute cannot read them back.
        /// </summary>
        public SparkedAttribute(params string[] messages)
        {
        }
    }
}
