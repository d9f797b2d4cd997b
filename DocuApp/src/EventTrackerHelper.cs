using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;

namespace DocuApp {
  /// <summary>
  /// Reports each opened page to App Center.
  /// </summary>
  public static class EventTrackerHelper {
    public static void TrackOpenPageEvent(string page, IDictionary<string, string> properties = null) {
      Analytics.TrackEvent(page, properties);
    }
  }
}
