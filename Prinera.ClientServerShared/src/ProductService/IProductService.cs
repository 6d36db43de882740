/*
 * Declares the product service contract, extending IPingableService, for feature details, pricing,
 * SKU changes, enterprise licenses and the profile. Most calls take an AuthorizedRequest, but
 * GetLicenseDetails receives its enterprise id and auth blob as plain strings and
 * GetPrineraProfile takes no argument.
 */
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.ProductService.DataContracts;
using Prinera.ClientServerShared.ServiceResponse;
using System.Collections.Generic;
using System.ServiceModel;

namespace Prinera.ClientServerShared.ProductService
{
    [ServiceContract(Namespace = "http://www.prinera.example/services/namespace/IProductService")]
    public interface IProductService : IPingableService
    {
        [OperationContract]
        ServiceResponse<ProductFeatureDefinition> GetProductFeatureDetails(AuthorizedRequest authorizedRequest);

        [OperationContract]
        ServiceResponse<ProductFeatureDefinition> GetUnRegisteredProductFeatureDetails(AuthorizedRequest authorizedRequest);

        [OperationContract]
        ServiceResponse<List<ProductPricing>> GetProductPricing(AuthorizedRequest authorizedRequest);

        [OperationContract]
        SimpleServiceResponse ChangeProductSku(ProductSkuChangeRequest productSkuChangeRequest);

        /// <summary>
        /// Both strings travel as separate parameters, so the AuthorizedRequest wrapper used
        /// elsewhere plays no part here.
        /// </summary>
        [OperationContract]
        ServiceResponse<EnterpriseProductLicense> GetLicenseDetails(string enterpriseId, string authBlob);

        [OperationContract]
        ServiceResponse<ProfileInfo> GetPrineraProfile();
    }
}
