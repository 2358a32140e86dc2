#!/usr/bin/env python3
"""Writes the placeholder shader effects (SoftSolid, Effects, Particle) as .xnb files into the folder
given, in MonoGame's OpenGL effect format (MGFX, GLSL as text): the .fx sources can't be compiled
here. SoftSolid and Effects are applied before SpriteBatch draws, so SpriteBatch's own shader draws
those sprites; Particle draws the loading screen's balls (xTexture times the vertex colour,
transformed by xWorld, xView and xProjection)."""
import struct, sys, os

SIGNATURE = 0x5846474D
SCALAR, VECTOR, MATRIX, OBJECT = 0, 1, 2, 3
BOOL, SINGLE, TEXTURE2D = 1, 3, 7

def string(s):
    data, n, out = s.encode(), len(s.encode()), b''
    while n >= 0x80:
        out += bytes([n & 0x7F | 0x80]); n >>= 7
    return out + bytes([n]) + data

def i32(v): return struct.pack('<i', v)

HEAD = '#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n'
FIXUP = ('gl_Position.y = gl_Position.y * posFixup.y;\ngl_Position.xy += posFixup.zw * gl_Position.ww;\n'
         'gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n')
VARYINGS = 'varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n'
VS_IN = 'uniform vec4 posFixup;\nattribute vec4 vs_v0;\nattribute vec4 vs_v1;\nattribute vec4 vs_v2;\n' + VARYINGS

def transform(src, row):
    return 'vec4(' + ', '.join('dot(%s, vs_uniforms_vec4[%d])' % (src, row + i) for i in range(4)) + ')'

SPRITE_VS = HEAD + VS_IN + 'void main()\n{\ngl_Position = vs_v0;\nvFrontColor = vs_v1;\nvTexCoord0 = vs_v2;\n' + FIXUP + '}\n'
SPRITE_PS = HEAD + VARYINGS + 'void main()\n{\ngl_FragColor = vFrontColor;\n}\n'
# Rows 0-3 hold xWorld, 4-7 xView, 8-11 xProjection, each transposed by EffectParameter.SetValue.
PARTICLE_VS = (HEAD + 'uniform vec4 vs_uniforms_vec4[12];\n' + VS_IN + 'void main()\n{\n'
               'vec4 world = ' + transform('vs_v0', 0) + ';\nvec4 view = ' + transform('world', 4) + ';\n'
               'gl_Position = ' + transform('view', 8) + ';\nvFrontColor = vs_v1;\nvTexCoord0 = vs_v2;\n' + FIXUP + '}\n')
PARTICLE_PS = (HEAD + 'uniform sampler2D ps_s0;\n' + VARYINGS +
               'void main()\n{\ngl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n}\n')

ATTRIBUTES = [('vs_v0', 0), ('vs_v1', 1), ('vs_v2', 2)]  # Position, Color, TextureCoordinate

def shader(vertex, glsl, samplers=(), cbuffers=()):
    out = bytes([vertex]) + i32(len(glsl)) + glsl.encode() + bytes([len(samplers)])
    for name, parameter in samplers:
        out += bytes([0, 0, 0, 0]) + string(name) + bytes([parameter])
    out += bytes([len(cbuffers)]) + bytes(cbuffers)
    attributes = ATTRIBUTES if vertex else []
    out += bytes([len(attributes)])
    for name, usage in attributes:
        out += string(name) + bytes([usage, 0]) + struct.pack('<h', 0)
    return out

def parameter(name, cls, kind, rows, columns):
    out = bytes([cls, kind]) + string(name) + string('') + i32(0) + bytes([rows, columns]) + i32(0) + i32(0)
    if kind != TEXTURE2D:
        out += struct.pack('<%df' % (rows * columns), *([0.0] * (rows * columns)))
    return out

def effect(key, cbuffers, shaders, parameters, techniques):
    out = struct.pack('<iBBi', SIGNATURE, 10, 0, key) + i32(len(cbuffers))
    for name, size, members in cbuffers:
        out += string(name) + struct.pack('<h', size) + i32(len(members))
        for index, offset in members:
            out += i32(index) + struct.pack('<H', offset)
    out += i32(len(shaders)) + b''.join(shaders)
    out += i32(len(parameters)) + b''.join(parameter(*p) for p in parameters)
    out += i32(len(techniques))
    for name in techniques:
        out += string(name) + i32(0) + i32(1) + string('P0') + i32(0) + i32(0) + i32(1) + bytes([0, 0, 0])
    return out + i32(SIGNATURE)

def xnb(body):
    content = b'\x01' + string('Microsoft.Xna.Framework.Content.EffectReader') + i32(0) + b'\x00\x01' + i32(len(body)) + body
    return b'XNBd\x05\x00' + struct.pack('<I', 10 + len(content)) + content

SPRITE = [shader(1, SPRITE_VS), shader(0, SPRITE_PS)]
EFFECTS = {
    'SoftSolid': effect(101, [], SPRITE, [('Fade', SCALAR, SINGLE, 1, 1), ('Potency', SCALAR, SINGLE, 1, 1)], ['Jello']),
    'Effects': effect(102, [], SPRITE, [('Alpha', SCALAR, SINGLE, 1, 1), ('BlurAmount', SCALAR, SINGLE, 1, 1),
                                        ('Delta', VECTOR, SINGLE, 1, 2)], ['BlackandWhite', 'Blur']),
    'Particle': effect(103, [('vs_uniforms_vec4', 192, [(1, 0), (0, 64), (2, 128)])],
                       [shader(1, PARTICLE_VS, cbuffers=[0]), shader(0, PARTICLE_PS, samplers=[('ps_s0', 5)])],
                       [('xView', MATRIX, SINGLE, 4, 4), ('xWorld', MATRIX, SINGLE, 4, 4), ('xProjection', MATRIX, SINGLE, 4, 4),
                        ('xAmbient', SCALAR, SINGLE, 1, 1), ('xEnableLighting', SCALAR, BOOL, 1, 1),
                        ('xTexture', OBJECT, TEXTURE2D, 0, 0)], ['TextureBlended']),
}

os.makedirs(sys.argv[1], exist_ok=True)
for name, body in EFFECTS.items():
    with open(os.path.join(sys.argv[1], name + '.xnb'), 'wb') as f:
        f.write(xnb(body))
