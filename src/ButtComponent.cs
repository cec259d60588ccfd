/*
 * Base for Heteroptera components that carry an AttButt button. It sets the ribbon exposure from
 * an index and can relabel the button. After each solution, it calls the subclass's ActivateAction
 * only when the button reports Activate.
 */
using Grasshopper.Kernel;

namespace Heteroptera
{
    public abstract class ButtComponent : GH_Component
    {
        public static readonly GH_Exposure[] Exposures =
            {
                GH_Exposure.primary,
                GH_Exposure.secondary,
                GH_Exposure.tertiary,
                GH_Exposure.quarternary, GH_Exposure.quinary, GH_Exposure.senary, GH_Exposure.septenary
            };

        private GH_Exposure _exposure;

        protected ButtComponent(string name, string nickname, string description,
            string subCategory, string buttonName, int exposure)
            : base(name, nickname, description, "Heteroptera", subCategory)
        {
            // The exposure argument indexes Exposures, so it must be 0 to 6.
            _exposure = Exposures[exposure];

            // An empty name keeps the "Activate" label from CreateAttributes; the cast below
            // expects m_attributes to already hold that AttButt.
            if (buttonName == "")
                return;
            var att = (AttButt)m_attributes;
            att.ButtonName = buttonName;
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return _exposure;
            }
        }

        public bool IsActivated => ((AttButt)m_attributes).Activate;

        protected override void AfterSolveInstance()
        {
            if (!IsActivated)
                return;
            ActivateAction();
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttButt(this, "Activate");
        }

        public abstract void ActivateAction();
    }
}
