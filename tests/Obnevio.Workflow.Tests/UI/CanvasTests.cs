/*
 * Drives a canvas built over a sequential workflow through a hosting control, checking layout, hit
 * testing, mouse selection and toolbox drops. The canvas is created from a root that already has
 * children. Later AddChild and RemoveChild calls on the root must reach the canvas's shapes and
 * selection with no call made on the canvas itself. Every control is disposed when its test ends.
 */
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.DeleteEntry;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.UI
{
    // The canvas draws a workflow's activities one under the other, follows the workflow as
    // activities come and go, and selects what is clicked.
    public class CanvasTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void AnAddedActivityGetsItsShapeBelowTheOthersAndAClickSelectsIt()
        {
            var root = new SequentialWorkflowActivityProxy { DisplayName = "Order approval" };
            var workflow = new SequentialWorkflowCanvas(root);
            root.AddChild(new CompositeActivityProxyEx { DisplayName = "Review" });
            // The canvas is built after the first child is added, so Review's shape comes from the
            // initial layout and Delete's shape comes from a later change.
            var canvas = new CanvasUIBase(workflow);
            using (var control = new WorkflowUIControl(canvas) { Size = new Size(400, 300) })
            {
                var delete = new DeleteEntryActivityProxy { DisplayName = "Delete" };
                root.AddChild(delete);

                IActivityUI review = canvas.GetActivityUI(root.Children[0]);
                IActivityUI deleteShape = canvas.GetActivityUI(delete);
                Assert.True(deleteShape.Top > review.Bounds.Bottom);
                // The probe point sits at the shape's horizontal centre, two pixels below its top
                // edge, so it lands inside the shape whatever its height. For example, a shape at
                // Left 20, Width 200, Top 100 is probed at (120, 102).
                Assert.Same(deleteShape, canvas.GetActivityAtPoint(new Point(deleteShape.Left + deleteShape.Width / 2, deleteShape.Top + 2)));

                // The same point is pressed with the left button, so selection goes through the
                // mouse event manager's hit test rather than being set directly.
                canvas.MouseEventManager.OnMouseDown(new Point(deleteShape.Left + deleteShape.Width / 2, deleteShape.Top + 2), MouseButtons.Left);
                Assert.Same(delete, canvas.SelectionManager.SelectionFocus.Activity);

                root.RemoveChild(delete);
                // Removing the child must drop both its shape and the selection focus that pointed
                // at it.
                Assert.Null(canvas.GetActivityUI(delete));
                Assert.Null(canvas.SelectionManager.SelectionFocus);
            }
        }
    
        [Fact]
        public void AToolboxItemDroppedBetweenTwoActivitiesIsInsertedThere()
        {
            var root = new SequentialWorkflowActivityProxy { DisplayName = "Order approval" };
            root.AddChild(new CompositeActivityProxyEx { DisplayName = "Review" });
            root.AddChild(new CompositeActivityProxyEx { DisplayName = "Archive" });
            var canvas = new CanvasUIBase(new SequentialWorkflowCanvas(root));
            using (var control = new DropTarget(canvas) { Size = new Size(400, 600) })
            {
                // The drop zone at index 1 must insert at child index 1, between Review and
                // Archive, as the asserts below check.
                Rectangle between = canvas.DropZones[1].Bounds;
                // Drag events carry screen coordinates, so the zone's centre is converted from
                // client to screen coordinates. For example, a zone at (10, 80) sized 380 by 20
                // gives client point (200, 90) before conversion.
                Point screen = control.PointToScreen(new Point(between.Left + between.Width / 2, between.Top + between.Height / 2));
                // The drag data is the activity type's assembly-qualified name as text, and the
                // drop creates the activity from it.
                var data = new DataObject(typeof(DeleteEntryActivityProxy).AssemblyQualifiedName);

                // These arguments give no key state, Copy as the allowed effect and None as the
                // current effect. The drag-over handler must raise the effect to Copy for an
                // accepted zone.
                var over = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.None);
                control.Over(over);
                Assert.Equal(DragDropEffects.Copy, over.Effect);
                control.Drop(new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy));

                // The new activity is at index 1 and Archive has moved to index 2, so the drop
                // inserted rather than replaced.
                Assert.IsType<DeleteEntryActivityProxy>(root.Children[1]);
                Assert.Equal("Archive", root.Children[2].DisplayName);
                Assert.Same(root.Children[1], canvas.SelectionManager.SelectionFocus.Activity);
            }
        }

        /// <summary>
        /// Exposes the protected drag handlers so the test can call them directly without a real
        /// drag-and-drop loop.
        /// </summary>
        private sealed class DropTarget : WorkflowUIControl
        {
            public DropTarget(CanvasUIBase canvas)
                : base(canvas)
            {
            }

            public void Over(DragEventArgs e) => this.OnDragOver(e);

            public void Drop(DragEventArgs e) => this.OnDragDrop(e);
        }
    }
}
