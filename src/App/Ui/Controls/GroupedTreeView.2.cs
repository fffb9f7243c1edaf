using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace App.Ui.Controls
{
    internal partial class GroupedTreeView : System.Windows.Forms.Control
	{
        #region Events


        #region Nodes
        /// <summary>
        /// Fires when a node is selected
        /// </summary>
        [Category("Nodes")]
        public event NodeEventHandler NodeSelected;

        /// <summary>
        /// Like every event here, this stays null until a handler is attached, so any code that
        /// raises it has to check for null first.
        /// </summary>
        [Category("Nodes")]
        public event NodeActionHandler NodeAction;

        /// <summary>
        /// This shares NodeEventHandler with NodeSelected, so one handler method can be attached to
        /// both.
        /// </summary>
        [Category("Nodes")]
        public event NodeEventHandler NodeExpanded;

        /// <summary>
        /// This uses plain EventHandler, so handlers get an EventArgs with no data. Unlike the
        /// NodeEventHandler events, the arguments cannot tell them which node was clicked.
        /// </summary>
        [Category("Nodes")]
        public event EventHandler NodeClick;

        #endregion

        #region Drag And Drop
        /// <summary>
        /// The drag events are filed under "Nodes" rather than a separate category, so the designer
        /// lists them with the other node events. Handlers receive DragEventArgs.
        /// </summary>
        [Category("Nodes")]
        public event DragEventHandler NodeDragEnter;

        [Category("Nodes")]
        public event DragEventHandler NodeDragOver;

        [Category("Nodes")]
        public event DragEventHandler NodeDragDrop;

        #endregion

        #region  Property Bindings
        /// <summary>
        /// Each of these events differs only by its number. Keep every name stable, because
        /// renaming one breaks every handler attached to it by name, including handlers wired in
        /// designer-generated code. The Category attribute lists all 66 together under "Property
        /// Changed" in the designer's event list.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler PropertyChanged01;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged02;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged03;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged04;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged05;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged06;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged07;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged08;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged09;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged10;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged11;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged12;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged13;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged14;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged15;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged16;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged17;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged18;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged19;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged20;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged21;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged22;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged23;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged24;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged25;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged26;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged27;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged28;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged29;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged30;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged31;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged32;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged33;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged34;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged35;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged36;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged37;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged38;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged39;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged40;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged41;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged42;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged43;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged44;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged45;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged46;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged47;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged48;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged49;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged50;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged51;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged52;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged53;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged54;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged55;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged56;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged57;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged58;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged59;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged60;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged61;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged62;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged63;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged64;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged65;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged66;

        #endregion  

            #endregion // end of Events


        }
}
