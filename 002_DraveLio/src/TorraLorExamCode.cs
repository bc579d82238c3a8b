/*
 * Exercises each holder type once on Start by assigning Value, adding and subtracting, then forces
 * a garbage collection; Update does nothing.
 */
using UnityEngine;
using System;
using TORRALOR;

public class TorraLorExamCode : MonoBehaviour
{

    void Start()
    {
        Test();
        System.GC.Collect();
    }

    void Test()
    {
        NmByte bt = new NmByte(0);
        bt.Value = 10;
        bt.Add(5);
        bt.Sub(2);

        NmShort sh = new NmShort(0);
        sh.Value = 1000;
        sh.Add(500);
        sh.Sub(200);

        NmInt i = new NmInt(0);
        // 1,000,000,000 plus 500,000,000 gives 1,500,000,000, still under int's 2,147,483,647, and
        // the subtraction ends at 1,300,000,000.
        i.Value = 1000000000;
        i.Add(500000000);
        i.Sub(200000000);

        NmInt64 i64 = new NmInt64(0);
        i64.Value = 1000000000000000000;
        i64.Add(500000000000000000);
        i64.Sub(200000000000000000);

        NmFloat f = new NmFloat(0);
        f.Value = 10.1f;
        f.Add(5.1f);
        f.Sub(2.1f);

        NmDouble d = new NmDouble(0);
        d.Value = 10.1d;
        d.Add(5.1d);
        d.Sub(2.1d);
    }

    void Update()
    {
    }
}
