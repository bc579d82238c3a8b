/*
 * Holds one item's name, optional unit price, quantity and revenue, and five string attributes;
 * the constructor sets only the name and leaves everything else null.
 */
using System;
using System.Dynamic;

namespace TuneSDK {
	public class TuneItem {
    public String name;
    public Nullable<Double> unitPrice;
    public Nullable<Int32> quantity;
    public Nullable<Double> revenue;
    public String attribute1;
    public String attribute2;
    public String attribute3;
    public String attribute4;
    public String attribute5;

    public TuneItem(String name) {
      this.name = name;
      this.unitPrice = null;
      this.quantity = null;
      this.revenue = null;
      this.attribute1 = null;
      this.attribute2 = null;
      this.attribute3 = null;
      this.attribute4 = null;
      this.attribute5 = null;
    }
  }
}
