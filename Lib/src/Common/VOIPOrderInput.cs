/*
 * Nested data shapes for a VoIP order request. An order holds provisioning input, which holds a
 * service modification with the number, the language, and device and fixed-line parts. Instantiate
 * builds the whole chain so callers can assign the innermost fields directly, while the
 * parameterless constructors leave every nested part null.
 */
namespace Lib.Common
{
    public class VOIPOrderInput
    {
        /// <summary>
        /// Instantiate leaves this null, so the caller must set the action.
        /// </summary>
        public string VOIPOrderAction;
        public VOIPServiceProvisioningInput VOIPServiceProvisioningInput;

        public static VOIPOrderInput Instantiate()
        {
            var item = new VOIPOrderInput();
            item.VOIPServiceProvisioningInput = new VOIPServiceProvisioningInput();
            item.VOIPServiceProvisioningInput.VOIPServiceModification = new VOIPServiceModification();
            item.VOIPServiceProvisioningInput.VOIPServiceModification.VOIPDeviceModification = new VOIPDeviceModification();
            item.VOIPServiceProvisioningInput.VOIPServiceModification.RelatedFixedLineModification = new RelatedFixedLineModification();
            return item;
        }

        public VOIPOrderInput() { }
    }

    public class VOIPServiceProvisioningInput
    {
        public VOIPServiceModification VOIPServiceModification;

        public VOIPServiceProvisioningInput() { }
    }

    public class VOIPServiceModification
    {
        public string MSISDN;
        public string Language; //nl-be
        public VOIPDeviceModification VOIPDeviceModification;
        public RelatedFixedLineModification RelatedFixedLineModification;

        public VOIPServiceModification() { }
    }

    public class VOIPDeviceModification
    {
        public string VOIPDeviceId;
        public string VOIPDeviceTypeName;

        public VOIPDeviceModification() { }
    }

    public class RelatedFixedLineModification
    {
        public string PhoneNumberId;

        public RelatedFixedLineModification() { }
    }
}
