// Stands in for the ads SDK's custom native ad, which src/ only names as a property type.
namespace GoogleMobileAds.Api
{
    public class CustomNativeTemplateAd
    {
    }
}
