using Vellara.Wrappers.AutoCAD;
using System;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// This clas provides a compatibility layer to enable the code underlying distribution
    /// dimensions to be unit tested. It does not put major constrainst on the tested code, 
    /// because abstracting each external reference of the underlying code through an interface
    /// is impracticle to the point of being impossible. Sinve distribution dims makes extensive
    /// use of AutoCAD API items. In this case a compromiss is necessary until such a time where the
    /// AutoCAD API is accessible in a unit test context. 
    /// This class represents the distribution dimension create command ("FERR_CRDIMS"). 
    /// </summary>
    class DistributionDimCreateCommand: ICommand
    {
        private readonly IApplicationWrapper application;
        private readonly DimJigFactory dimJigFactory;
        private readonly IHostApplicationServicesWrapper hostApplicationServices;

        public DistributionDimCreateCommand (IApplicationWrapper application, DimJigFactory dimJigFactory,
            IHostApplicationServicesWrapper hostApplicationServices)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            this.dimJigFactory = dimJigFactory ?? throw new ArgumentNullException(nameof(dimJigFactory));
            this.hostApplicationServices = hostApplicationServices ?? throw new ArgumentNullException(nameof(hostApplicationServices));
        }

        public void Execute()
        {
            DistributionDimension.Create(application, dimJigFactory, hostApplicationServices);
        }
    }
}
