/*
 * Base for mediation settings: subclasses fill the string-to-string Extras map, which the
 * constructor creates empty, and supply the Android and iOS builder class names.
 */
using GoogleMobileAds.Common;
using System.Collections.Generic;

namespace GoogleMobileAds.Api.Mediation
{
    public abstract class MediationExtras
    {
        public MediationExtras()
        {
            this.Extras = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Extras { get; protected set; }

        public abstract string AndroidMediationExtraBuilderClassName { get; }

        public abstract string IOSMediationExtraBuilderClassName { get; }
    }
}
