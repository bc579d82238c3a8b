/*
 * Holds altitude, latitude and longitude as plain doubles that default to zero.
 */
using System;

namespace TuneSDK {
	public class TuneLocation {
    public Double altitude;
    public Double latitude;
    public Double longitude;
  }
}
