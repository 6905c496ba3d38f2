/*
 * Contract for terms and conditions: whether acceptance is required, accept or decline, fetch the
 * text, check for updates with an optional popup and a callback, and set the disk and accepted
 * versions.
 */
using System;

namespace Lib.Common
{
    public interface ITermsManager
    {
        bool MustAcceptTermsAndConditions { get; }
        bool TermsAndConditionsFix { set; }
        void AcceptTermsAndConditions();
        void CheckUpdatedTermsAndConditions(bool popupIfNew, Action callback);
        void DeclineTermsAndConditions();
        string GetTermsAndConditions();
        string TermsAndConditionsFixLanguage { set; }
        void SetDiskVersion(string version);
        void SetAcceptedVersion(string v);
        void FixAcceptedVersionToTMSVersion();
    }
}
