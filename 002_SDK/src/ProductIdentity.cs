/*
 * Reads a product name and version from a parameter string, and yields an identity only when at
 * least one of the two is present.
 */
using BrisaVo.SDK.Tools;

sealed class ProductIdentity {
    string productName, productVersion;
    /// <summary>
    /// The constructor is private, so instances come only from Parse.
    /// </summary>
    ProductIdentity(string parameters) {
        SetProductName(ReadProductName(parameters));
        SetProductVersion(ReadProductVersion(parameters));
    }

    public string ProductName() {
        return productName;
    }

    void SetProductName(string value) {
        productName = value;
    }

    public string ProductVersion() {
        return productVersion;
    }

    void SetProductVersion(string value) {
        productVersion = value;
    }

    bool HasValue() {
        // One non-blank field is enough; a field holding only whitespace counts as blank.
        bool hasValue = ! string.IsNullOrWhiteSpace(ProductName()) || ! string.IsNullOrWhiteSpace(ProductVersion());
        return hasValue;
    }

    /// <summary>
    /// Returns null when both values are null, empty or whitespace, so callers must check the
    /// result before calling ProductName or ProductVersion.
    /// </summary>
    public static ProductIdentity Parse(string parameters) {
        ProductIdentity identity = new ProductIdentity(parameters);
        bool isEmpty = !identity.HasValue();
        ProductIdentity result;
        if ( isEmpty ) {
            result = null;
        } else {
            result = identity;
        }

        return result;
    }

    string ReadProductName(string parameters) {
        string value = DeviceParameterParser.GetParamValue(parameters, StringPool.GetString(-854588924), StringPool.GetString(-854588905));
        return value;
    }

    string ReadProductVersion(string parameters) {
        string value = DeviceParameterParser.GetParamValue(parameters, StringPool.GetString(-854588689), StringPool.GetString(-854588905));
        return value;
    }
}
