/*
 * Paths for the sales service endpoints, each attached through a ServiceUri attribute. Ten members
 * are /v1/.../bulk-load uploads. CompanySetting is a /v1 path without bulk-load, while Pending and
 * Draft carry no /v1 prefix.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Enumerations
{
    public enum SambaESalesUrl
    {
        /// <summary>
        /// Values are implicit from 0 in declaration order, so inserting a member renumbers all
        /// later ones.
        /// </summary>
        [ServiceUri("/v1/measurements/bulk-load")]
        MeasurementBulkload,
        [ServiceUri("/v1/discounts/bulk-load")]
        DiscountBulkload,
        [ServiceUri("/v1/sale-conditions/bulk-load")]
        SaleConditionBulkload,
        [ServiceUri("/v1/products/bulk-load")]
        ProductsBulkload,
        [ServiceUri("/v1/price-lists/bulk-load")]
        PriceListBulkload,
        [ServiceUri("/v1/price-lists/items/bulk-load")]
        PriceListItemBulkload,
        [ServiceUri("/v1/products/images/bulk-load")]
        ProductImagesBulkload,
        [ServiceUri("/v1/customers/bulk-load")]
        CustomerBulkload,
        [ServiceUri("/v1/customer-product-discounts/bulk-load")]
        CustomerProductDiscountBulkload,
        [ServiceUri("/v1/company-settings")]
        CompanySetting,
        [ServiceUri("/pending")]
        Pending,
        [ServiceUri("/draft/all")]
        Draft,
        [ServiceUri("/v1/shipping-address/bulk-load")]
        ShippingAddressBulkLoad
    }
}
