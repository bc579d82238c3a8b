/*
 * Holds an exchange entry's id, maximum amount and price values.
 */
using UnityEngine;

public class ExchangeProperty {

    public NmIntImpl Exchange_ID;
    public NmInt64Impl Exchange_Max;
    public NmFloatImpl Exchange_Price;

    public ExchangeProperty() { }
}
