/*
 * Carries a push's campaign id, push id and extra string key/value payload, all set once through
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace TuneSDK {
	public class TunePushInfo {
    public String campaignId;
    public String pushId;
    public Dictionary<string, string> extrasPayload;

    public TunePushInfo(String campaignId, String pushId, Dictionary<string, string> extrasPayload) {
      this.campaignId = campaignId;
      this.pushId = pushId;
      this.extrasPayload = extrasPayload;
    }
  }
}
