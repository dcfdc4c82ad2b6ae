// Hardware instancing for AJMeshH. Stream 0 holds the mesh (position, normal, texture
// coordinate), stream 1 each copy's position (COLOR0) and stream 2 its rotation in radians
// (DEPTH0). AJMeshH sets WorldViewProjection and Tex0 by name.

float4x4 WorldViewProjection;
texture Tex0;

sampler Sampler0 = sampler_state
{
    Texture = <Tex0>;
    MinFilter = Linear;
    MagFilter = Linear;
};

struct VS_OUTPUT
{
    float4 Position : POSITION;
    float2 TexCoord : TEXCOORD0;
};

VS_OUTPUT InstancingVS(float4 position : POSITION, float3 normal : NORMAL,
    float2 texCoord : TEXCOORD0, float4 instancePosition : COLOR0, float4 instanceRotation : DEPTH0)
{
    VS_OUTPUT output;

    // Turns the copy about Y, then moves it to its place.
    float s = sin(instanceRotation.y);
    float c = cos(instanceRotation.y);
    float4 world = float4(position.x * c + position.z * s, position.y,
        position.z * c - position.x * s, 1) + float4(instancePosition.xyz, 0);

    output.Position = mul(world, WorldViewProjection);
    output.TexCoord = texCoord;
    return output;
}

float4 InstancingPS(float2 texCoord : TEXCOORD0) : COLOR0
{
    return tex2D(Sampler0, texCoord);
}

technique HardwareInstancing
{
    pass P0
    {
        VertexShader = compile vs_3_0 InstancingVS();
        PixelShader = compile ps_3_0 InstancingPS();
    }
}
