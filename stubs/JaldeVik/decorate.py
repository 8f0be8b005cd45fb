# Part of the JaldeVik.dll stand-in (see JaldeVik.c): gives the built shared object its stdcall-decorated
# export names. The C source spells "__ent_a4@56" as "__ent_a4Q56"; this turns each such 'Q' in .dynstr
# back into '@' (same length, so no offset moves) and rebuilds the SysV .hash table for the new names.
# ELF64 little-endian (x64, Arm64); the library must be linked with -Wl,--hash-style=sysv.
import re
import struct
import sys

SHT_HASH, SHT_DYNSYM, SHT_GNU_HASH = 5, 11, 0x6FFFFFF6


def elf_hash(name):
    h = 0
    for c in name:
        h = ((h << 4) + c) & 0xFFFFFFFF
        g = h & 0xF0000000
        if g:
            h ^= g >> 24
        h &= ~g & 0xFFFFFFFF
    return h


def main(path):
    data = bytearray(open(path, 'rb').read())
    if data[:4] != b'\x7fELF' or data[4] != 2 or data[5] != 1:
        sys.exit(path + ': not an ELF64 little-endian file')
    shoff, = struct.unpack_from('<Q', data, 0x28)
    shentsize, shnum = struct.unpack_from('<HH', data, 0x3A)
    sections = [struct.unpack_from('<IIQQQQIIQQ', data, shoff + i * shentsize) for i in range(shnum)]
    if any(s[1] == SHT_GNU_HASH for s in sections):
        sys.exit(path + ': has a GNU hash table; link with -Wl,--hash-style=sysv')
    dynsym = next(s for s in sections if s[1] == SHT_DYNSYM)
    dynstr = sections[dynsym[6]]
    hash_section = next(s for s in sections if s[1] == SHT_HASH)

    start, size = dynstr[4], dynstr[5]
    names = bytes(data[start:start + size])
    patched = re.sub(rb'(_ent_[a-f][0-9]+)Q(?=[0-9]+\x00)', rb'\1@', names)
    data[start:start + size] = patched

    symbols = dynsym[5] // dynsym[9]
    hash_offset = hash_section[4]
    nbucket, nchain = struct.unpack_from('<II', data, hash_offset)
    if nchain != symbols:
        sys.exit(path + ': .hash does not cover .dynsym')
    buckets = [0] * nbucket
    chains = [0] * nchain
    for index in range(1, symbols):
        name_offset, = struct.unpack_from('<I', data, dynsym[4] + index * dynsym[9])
        name = patched[name_offset:patched.index(b'\x00', name_offset)]
        bucket = elf_hash(name) % nbucket
        chains[index] = buckets[bucket]
        buckets[bucket] = index
    struct.pack_into('<II%dI%dI' % (nbucket, nchain), data, hash_offset, nbucket, nchain, *(buckets + chains))
    open(path, 'wb').write(data)


if __name__ == '__main__':
    main(sys.argv[1])
