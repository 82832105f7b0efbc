#!/usr/bin/env python3
# Makes src/alldata.vsd: blank placeholder art for the 68 entries the notepad loads, in the
# archive format that stubs/VsGraph.cs reads. Run: python3 stubs/make_alldata.py
import os
import struct

FONT = {  # 5x7 glyphs, a row a string
    '0': ['01110', '10001', '10011', '10101', '11001', '10001', '01110'],
    '1': ['00100', '01100', '00100', '00100', '00100', '00100', '01110'],
    '2': ['01110', '10001', '00001', '00010', '00100', '01000', '11111'],
    '3': ['11110', '00001', '00001', '01110', '00001', '00001', '11110'],
    '4': ['00010', '00110', '01010', '10010', '11111', '00010', '00010'],
    '5': ['11111', '10000', '11110', '00001', '00001', '10001', '01110'],
    '6': ['00110', '01000', '10000', '11110', '10001', '10001', '01110'],
    '7': ['11111', '00001', '00010', '00100', '01000', '01000', '01000'],
    '8': ['01110', '10001', '10001', '01110', '10001', '10001', '01110'],
    '9': ['01110', '10001', '10001', '01111', '00001', '00010', '01100'],
    '/': ['00001', '00010', '00010', '00100', '01000', '01000', '10000'],
    '-': ['00000', '00000', '00000', '11111', '00000', '00000', '00000'],
}
BLACK, WHITE, GREY, DARK = 0, 0xFFFF, 0xC618, 0x4208


class Sprite:
    def __init__(self, w, h, colour=0, alpha=0):
        self.w, self.h = w, h
        self.pix = [colour] * (w * h)
        self.alpha = [alpha] * (w * h)

    def put(self, x, y, colour, alpha=255):
        if 0 <= x < self.w and 0 <= y < self.h:
            self.pix[y * self.w + x], self.alpha[y * self.w + x] = colour, alpha

    def fill(self, x1, y1, x2, y2, colour, alpha=255):  # inclusive
        for y in range(y1, y2 + 1):
            for x in range(x1, x2 + 1):
                self.put(x, y, colour, alpha)

    def frame(self, x1, y1, x2, y2, colour):
        for x in range(x1, x2 + 1):
            self.put(x, y1, colour)
            self.put(x, y2, colour)
        for y in range(y1, y2 + 1):
            self.put(x1, y, colour)
            self.put(x2, y, colour)

    def data(self):
        return (struct.pack('<HH', self.w, self.h) + struct.pack('<%dH' % len(self.pix), *self.pix)
                + bytes(self.alpha))

    def bmp8(self):
        colours = sorted(set(self.pix))
        palette = b''.join(struct.pack('<BBBB', (c & 31) << 3, ((c >> 5) & 63) << 2, (c >> 11) << 3, 0) for c in colours)
        stride = (self.w + 3) & ~3
        rows = b''.join(bytes(colours.index(self.pix[y * self.w + x]) for x in range(self.w)).ljust(stride, b'\0')
                        for y in reversed(range(self.h)))
        bits = 54 + len(palette)
        return (b'BM' + struct.pack('<IHHI', bits + len(rows), 0, 0, bits)
                + struct.pack('<IiiHHIIiiII', 40, self.w, self.h, 1, 8, 0, len(rows), 2835, 2835, len(colours), 0)
                + palette + rows)


def box(w, h, colour):
    s = Sprite(w, h, colour, 255)
    s.frame(0, 0, w - 1, h - 1, DARK)
    return s


def glyph(ch, w, h, background=None):
    s = Sprite(w, h, WHITE if background is None else background, 0 if background is None else 255)
    for y in range(h):
        for x in range(w):
            if FONT[ch][y * 7 // h][x * 5 // w] == '1':
                s.put(x, y, BLACK)
    return s


def panel(top, boxes, colour):
    # 240x200 dialog drawn at (0, top); boxes are screen boxes (x1, y1, x2, y2)
    s = box(240, 200, colour)
    for x1, y1, x2, y2 in boxes:
        s.fill(x1, y1 - top, x2, y2 - top, WHITE)
        s.frame(x1, y1 - top, x2, y2 - top, DARK)
    return s


def disc(d):
    s = Sprite(d, d)
    r = d // 2
    for y in range(d):
        for x in range(d):
            if (x - r) ** 2 + (y - r) ** 2 <= r * r:
                s.put(x, y, BLACK)
    return s


def colour_panel():
    s = box(70, 118, GREY)
    bands = [0xFFE0, 0x07FF, 0xF81F, 0x8010, 0x8410, 0xFC10]  # none is a toolbar colour
    for y in range(10, 101):
        for x in range(70):
            s.put(x, y, bands[min((y - 10) // 15, 5)])
    s.fill(35, 105, 53, 117, WHITE)
    s.frame(35, 105, 53, 117, DARK)
    s.frame(23, 107, 34, 113, DARK)
    return s


def toolbar_front():
    tx1 = [8, 29, 50, 8, 29, 50, 81, 94, 107, 120, 133, 148, 81, 94, 107, 120, 133, 146, 188]
    ty1 = [3, 3, 3, 15, 15, 15, 2, 2, 2, 2, 2, 2, 15, 15, 15, 15, 15, 15, 4]
    tx2 = [27, 48, 69, 27, 48, 69, 92, 105, 118, 131, 146, 165, 92, 105, 118, 131, 144, 179, 220]
    ty2 = [13, 13, 13, 25, 25, 25, 13, 13, 13, 13, 13, 13, 26, 26, 26, 26, 26, 27, 13]
    colours = [0, 2271, 65535, 63488, 1632, 64833]
    s = Sprite(240, 31)
    for t in range(19):
        if t < 6:
            s.fill(tx1[t], ty1[t], tx2[t], ty2[t], colours[t])
        s.frame(tx1[t], ty1[t], tx2[t], ty2[t], DARK)
    return s


def calculator():
    cx1 = [7, 7, 28, 49, 7, 28, 49, 7, 28, 49, 28, 49, 70, 91, 70, 91, 70, 91, 70, 91, 6]
    cy1 = [116, 91, 91, 91, 66, 66, 66, 40, 40, 40, 116, 116, 116, 116, 40, 40, 66, 66, 91, 91, 15]
    s = box(117, 147, GREY)
    s.fill(26, 15, 112, 35, WHITE)
    for x, y in zip(cx1, cy1):
        s.fill(x, y, x + 19, y + 19, WHITE)
        s.frame(x, y, x + 19, y + 19, DARK)
    s.fill(103, 3, 114, 15, 0xF800)
    return s


def outline(w, h):
    s = Sprite(w, h)
    s.frame(0, 0, w - 1, h - 1, 0xF800)
    return s


def entries():
    e = {0: box(24, 28, 0xFD20), 1: colour_panel(), 2: Sprite(1, 1), 3: Sprite(240, 320, WHITE, 255), 4: glyph('/', 4, 8)}
    for d in range(10):
        e[14 - d] = glyph(str(d), 6, 8)
        e[32 - d] = glyph(str(d), 5, 7, WHITE)
        e[44 - d] = glyph(str(d), 7, 13)
    intro = [(75, 202, 110, 212), (115, 202, 160, 212), (105, 228, 126, 240)]
    e[19], e[22] = panel(43, intro, 0xBDFF), panel(43, intro, 0xBDFF)
    e[15], e[18] = panel(45, intro, 0xBFF7), panel(45, intro, 0xBFF7)
    e[20], e[16] = [panel(45, [(40, 179, 90, 202), (135, 179, 196, 202)], c) for c in (0xBDFF, 0xBFF7)]
    e[21], e[17] = [panel(45, [(105, 228, 126, 240)], c) for c in (0xBDFF, 0xBFF7)]
    e[33] = Sprite(3, 3, BLACK, 255)
    e[34] = glyph('-', 8, 13)
    e[45], e[59] = Sprite(1, 1), Sprite(1, 1)
    e[46] = box(24, 30, 0x07E0)
    e[47] = Sprite(20, 20, 0xFFE0, 128)
    e[48] = calculator()
    for n, d in enumerate([5, 7, 9, 11, 13, 11, 13, 17, 33], 1):
        e[58 - n] = disc(d)
    e[58] = box(10, 14, 0x001F)
    e[60], e[61] = outline(38, 17), outline(16, 16)
    e[62], e[63] = toolbar_front(), Sprite(240, 31, GREY, 255)
    e[64], e[65], e[66], e[67] = box(48, 24, 0xF81F), box(40, 44, 0x07FF), box(40, 12, 0xF800), box(40, 44, 0x07FF)
    return e


def main():
    e = entries()
    blobs = [e[n].bmp8() if n == 3 or 23 <= n <= 32 else e[n].data() for n in range(68)]
    offsets, at = [], 4 + 4 * len(blobs)
    for b in blobs:
        offsets.append(at)
        at += len(b)
    out = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'src', 'alldata.vsd')
    with open(out, 'wb') as f:
        f.write(struct.pack('<%di' % (len(blobs) + 1), len(blobs), *offsets) + b''.join(blobs))


main()
