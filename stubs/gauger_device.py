#!/usr/bin/env python3
"""Stand-in for the ultrasonic level gauge on its serial line.

Opens a pseudo-terminal in raw mode and links its slave at /dev/ttyUSB0 (--link changes the
path), so that the program finds it as a serial port. It reads the frames that GaugerMessage
writes (0xFF prefix, A5 A5, opcode, byte count, CRC-16 computed with the CRC bytes zero,
payload; all little-endian) and answers with frames of the same form, the reply's opcode being
the request's with the high nibble 0xF.

In the bootloader: 0x0001 answers "BL " and the version, 0x0302 erases the flash, 0x0501 writes
the payload's bytes after its UInt32 address into the flash, 0x0003 switches to the application.
In the application: 0x0001 answers the version, 0x0500 jumps to the bootloader. Anything else,
and a frame with a bad CRC, is answered with a NACK frame (0x8888). The flash image is written
to FLASH_IMAGE after each change. The link is removed when the stand-in ends. With --split,
each answer is written in two pieces 50 ms apart, as a serial line can deliver it.
"""
import argparse
import os
import pty
import signal
import struct
import sys
import time
import tty

SYNC = b"\xa5\xa5"
HEADER_SIZE = 8
NACK = 0x8888


def crc16(data):
    crc = 0
    for byte in data:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def frame(opcode, payload=b""):
    header = SYNC + struct.pack("<HHH", opcode, HEADER_SIZE + len(payload), 0)
    crc = crc16(header + payload)
    return header[:6] + struct.pack("<H", crc) + payload


class Gauge:
    def __init__(self, image, version, bootloader):
        self.image = image
        self.version = version
        self.bootloader = bootloader
        self.flash = bytearray()

    def answer(self, opcode, payload):
        reply = (opcode & 0x0FFF) | 0xF000
        if opcode == 0x0001:
            text = ("BL " if self.bootloader else "") + self.version
            return frame(reply, text.encode("ascii"))
        if self.bootloader and opcode == 0x0302:
            self.flash = bytearray()
            self.save()
        elif self.bootloader and opcode == 0x0501 and len(payload) >= 4:
            address = struct.unpack_from("<I", payload)[0]
            data = payload[4:]
            if len(self.flash) < address + len(data):
                self.flash.extend(b"\xff" * (address + len(data) - len(self.flash)))
            self.flash[address:address + len(data)] = data
            self.save()
        elif self.bootloader and opcode == 0x0003:
            self.bootloader = False
        elif not self.bootloader and opcode == 0x0500:
            self.bootloader = True
        else:
            return frame(NACK, struct.pack("<H", opcode))
        return frame(reply)

    def save(self):
        with open(self.image, "wb") as image:
            image.write(self.flash)

    def receive(self, buffer):
        """Answers every complete frame in buffer and returns the replies; leaves the rest."""
        replies = b""
        while True:
            start = buffer.find(SYNC)
            if start < 0:
                del buffer[:-1]
                return replies
            del buffer[:start]
            if len(buffer) < HEADER_SIZE:
                return replies
            opcode, count, crc = struct.unpack_from("<HHH", buffer, 2)
            if count < HEADER_SIZE:
                del buffer[:2]
                replies += frame(NACK, struct.pack("<H", opcode))
                continue
            if len(buffer) < count:
                return replies
            message = bytes(buffer[:count])
            del buffer[:count]
            if crc16(message[:6] + b"\0\0" + message[8:]) != crc:
                replies += frame(NACK, struct.pack("<H", opcode))
            else:
                replies += self.answer(opcode, message[8:])


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("image", metavar="FLASH_IMAGE", help="file that receives the flash image")
    parser.add_argument("--link", default="/dev/ttyUSB0", help="path of the serial port")
    parser.add_argument("--version", default="01-02-03", help="firmware version text")
    parser.add_argument("--bootloader", action="store_true", help="start in the bootloader")
    parser.add_argument("--split", action="store_true", help="write each answer in two pieces")
    args = parser.parse_args()

    master, slave = pty.openpty()
    # The program closes and reopens the port before every send; this descriptor keeps the
    # slave open in between.
    tty.setraw(slave)
    if os.path.lexists(args.link):
        os.remove(args.link)
    os.symlink(os.ttyname(slave), args.link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))

    gauge = Gauge(args.image, args.version, args.bootloader)
    buffer = bytearray()
    try:
        while True:
            buffer += os.read(master, 4096)
            replies = gauge.receive(buffer)
            if replies and args.split:
                os.write(master, replies[:len(replies) // 2])
                time.sleep(0.05)
                replies = replies[len(replies) // 2:]
            if replies:
                os.write(master, replies)
    except KeyboardInterrupt:
        pass
    finally:
        os.remove(args.link)


if __name__ == "__main__":
    main()
