using System;
using SwfaEngine;
using Xunit;

namespace Program.Tests.Engine {
public class EngineRuntimeTests {
    static EngineRuntime.Args A() => new EngineRuntime.Args();

    [Fact]
    public void LoadsRunsConstructorsAndCallsWithIntFloatAnd64BitArguments() {
        using var rt = new EngineRuntime(EngineFiles.TestLibrary());
        Assert.Equal(1, rt.Constructors);
        Assert.Equal(1234u, rt.Call("loaded_value"));
        // mix(a, f, q) = q * 2 + a + (long long)(f * 4): q travels in r2:r3 after the float in r1.
        Assert.Equal(0x3_0000_0007L * 2 - 5 + 10, (long)rt.Call64("mix", A().I(-5).F(2.5f).Q(0x3_0000_0007L)));
    }

    [Fact]
    public void DivisionInterceptsAnswerForALibraryThatExportsAeabiIdiv() {
        byte[] library = EngineFiles.TestLibrary();
        using var rt = new EngineRuntime(library);
        Assert.Equal(-7, (int)rt.Call("divide", A().I(-43).I(6)));
        Assert.Equal(int.MinValue, (int)rt.Call("divide", A().I(int.MinValue).I(-1)));
        Assert.Equal(2, rt.G.Cpu.InterceptCalls);
        // The library's own body would not notice a zero divisor; the intercept faults.
        Assert.Contains("division by zero", Assert.Throws<GuestFault>(() => rt.Call("divide", A().I(1).I(0))).Message);

        using var plain = new EngineRuntime(library, intercepts: false);
        Assert.Equal(-7, (int)plain.Call("divide", A().I(-43).I(6)));
        Assert.Equal(0, plain.G.Cpu.InterceptCalls);
    }
}
}
