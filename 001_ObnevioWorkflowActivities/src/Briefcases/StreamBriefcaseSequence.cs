/*
 * A runtime sequence that holds a single ParentFolder entry value. The published binding copies it
 * from the generated import step, so later activities can read the folder the copy went into.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;

using RAX = Obnevio.RepositoryAccess;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Briefcases
{
	using System.Drawing.Design;
	using System.Diagnostics.CodeAnalysis;

	using Obnevio.RepositoryAccess;
	using Obnevio.Connection;

	public class StreamBriefcaseSequence : SequenceActivity
	{
        internal const String ParentFolderPropertyName = "ParentFolder";
        /// <summary>
        /// Registered as a dependency property so workflow bindings can set it; the CLR property
        /// below only reads and writes this stored value.
        /// </summary>
        public static DependencyProperty ParentFolderProperty = DependencyProperty.Register(ParentFolderPropertyName, typeof(EntryInformation82), typeof(StreamBriefcaseSequence));

        public StreamBriefcaseSequence()
		{
		}

        public EntryInformation82 ParentFolder
        {
            get { return (EntryInformation82)GetValue(StreamBriefcaseSequence.ParentFolderProperty); }
            set { SetValue(StreamBriefcaseSequence.ParentFolderProperty, value); }
        }
	}

}
