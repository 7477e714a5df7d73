namespace Brimerel.MethodEditor.HighRise
{
    using Brimerel.MethodEditor.Generic;
    using Brimerel.MethodEditor.Link;
    using Brimerel.MethodEditor.Link.Toolbox;

    /// <summary>
    /// Common base for HighRise experiments. It maps the minimum inject time to -1, fixes polarity
    /// in EI mode, and limits which parents an experiment may link to.
    /// </summary>
    internal abstract class HighRiseAction : PrometheusAction
    {
        internal HighRiseAction(IToolbox toolbox, InstrumentValues instrumentValues)
            : base(toolbox, instrumentValues)
        {
        }

        /// <summary>
        /// This property exposed that bully doesn't export so we can easily show the value in the PropertyGrid
        /// and also restrict validation to the proper range
        /// </summary>
        [CaseInsensitiveDynamicInformation(true)]
        public virtual decimal MaxInjectTimeAutoGui
        {
            // Example: a stored -1 reads as MaxInjectTimeMinimum; any other stored value reads
            // unchanged.
            get
            {
                // Since MaxinjectTime can be translated by Bully (e.g. set to -1) we force it to be what we intend
                if (MaxInjectTime == -1m)
                    return MaxInjectTimeMinimum;
                else
                    return MaxInjectTime;
            }
            set
            {
                MaxInjectTime = value;
            }
        }

        [CaseInsensitiveDynamicInformation(true)]
        public virtual decimal MaxInjectTimeAuto
        {
            get
            {
                return base.MaxInjectTime;
            }
            // This provides for setting auto semantics on import and on return from the Grid to Bully
            set
            {
                // Only an exact match with the minimum becomes -1; any value above it is stored as
                // given.
                base.MaxInjectTime = value == MaxInjectTimeMinimum ? -1m : value;
            }
        }

        /// <summary>
        /// We override this function so we can reset the syntax. 
        /// If we don't override it, PropertyGrid will complain that the syntax is wrong.
        /// </summary>
        [ValidInp(":(i|0)")]
        public override decimal DynamicExclusion
        {
            get
            {
                return base.DynamicExclusion;
            }
            set
            {
                base.DynamicExclusion = value;
            }
        }
        /// <summary>
        /// We override this funcion to set the constrain value if IonizationMode is EI.
        /// </summary>
        [Constrained(true)]
        public override InstrumentPolarity Polarity
        {
            get
            {
                // Under EI the stored polarity is ignored but kept, since the setter still stores
                // it. Switching back to CI shows it again.
                bool eiConstrain = base.InstrumentValues as HighRiseValues != null
                    && ((HighRiseValues)base.InstrumentValues).IonizationModeValue == HighRiseValues.IonizationModeType.EI;
                if (eiConstrain)
                    return InstrumentPolarity.Positive;
                else
                    return base.Polarity;
            }
            set
            {
                base.Polarity = value;
            }
        }
        /// <summary>
        /// Override minimum as we need to be dependent on the chemical ionization mode in HighRise.
        /// </summary>
        [ReadOnlyInspectable]
        public override decimal DynamicExclusionMinimum
        {
            get
            {
                return base.InstrumentValues.DynamicExclusionMinimum;
            }
        }

        /// <summary>
        /// MethodEditor will call this when we might be made a child of parentCandidate.
        /// HighRise doesn't want to allow Segment children that are not needed. For example EFR implementation wants only
        /// one child of a Segment in the polaster arrangement but segments can support having unused "extra" children.
        /// 
        /// This function supports SingleInstance areas. It first looks at the parent candidate and if it has a child allows us to
        /// create only if the child is not a single instance area. If we are a single instance area and the parent has a child
        /// we also refuse this. Otherwise, if the parent is a Segment, we are still allowed to be dropped on it because 
        /// that is the default Method Editor behavior that gets child, Method and Template correct. It would be nice to
        /// override this behavior for the sake of the Segment or Template as well, but this would have other implications
        /// that need to be carefully considered before undertaking the task to remove this behavior.
        /// </summary>
        /// <param name="parentCandidate"></param>
        /// <returns></returns>
        public override bool CanLinkTo(IAction parentCandidate)
        {
            // We only want to bother with tests in the case where this is a Segment (or Template)
            bool isOk = parentCandidate is ISegment || parentCandidate is ITemplate;
            
            // Parents other than segments and templates were already refused. With exactly one
            // child, the drop is refused if that child carries SingleInstanceExperimentAttribute.
            if (isOk && parentCandidate.Children.Count == 1)
            {
                // If the child candidate is a SingleInstanceExperiment we can't allow ourselves as the parent
                isOk = !Attributes.HasAttribute<SingleInstanceExperimentAttribute>(parentCandidate.Children[0]);
            }
            // A single-instance experiment is refused by any parent that already has a child.
            if (isOk && parentCandidate.Children.Count > 0)
            {
                // If we are a SingleInstanceExperiment we cannot be added to if the parent has a child
                isOk = !Attributes.HasAttribute<SingleInstanceExperimentAttribute>(this);
            }

            return isOk;
        }
    }
}
