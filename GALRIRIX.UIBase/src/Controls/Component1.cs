/*
 * A designer-style component whose only state is an inner container; it can join a parent
 * container, and disposal releases that inner container before the base cleanup.
 */
using System.ComponentModel;

namespace GALRIRIX.UIBase.Controls
{
    public class Component1 : Component
    {
        private IContainer components;

        public Component1()
        {
            InitializeComponent();
        }

        public Component1(IContainer container)
        {
            // Being added to the container means the container disposes this component along with
            // itself.
            container.Add(this);

            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
