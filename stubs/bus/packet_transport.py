# Stand-in for the site master's bus server "PacketTransport" (TCP port 4044 + line) as used by
# src/MaintenanceTool (frames as in Classe/Frame.cs). Devices match stubs/master2pc.sql.
# Usage: python3 stubs/bus/packet_transport.py [--host 127.0.0.1] [--base-port 4044] [--lines 1,2]
import argparse, socketserver, struct, threading

GOOD = (250, 400, 0)  # calibration: length (cm), power, small
# (line, concentrator): s = sensors {id: calibration}, v = vms ids on the wire (element + 1),
# x = exit signs, a = afalinks (zalnorio), b = bles. Missing: line 1 C2 sensor 3, line 2 C6.
SITE = {
    (1, 2): dict(s={1: GOOD, 2: GOOD, 4: (150, 400, 6)}, v=[2], x=[1], a=[], b=[5]),
    (1, 4): dict(s={1: (250, 400, 3), 2: GOOD}, v=[], x=[], a=[1], b=[]),
    (2, 2): dict(s={1: GOOD, 2: GOOD, 3: GOOD}, v=[2], x=[], a=[], b=[]),
}
FC = {1: GOOD, 2: GOOD}  # fc sensors behind an open afalink (3 missing)
DROP = (1, 2, 2)  # line, concentrator, sensor that drops every 4th version request


def crc(data):  # CRC-16/MODBUS, low byte first (Classe/Crc16.cs)
    c = 0xFFFF
    for b in data:
        c ^= b
        for _ in range(8):
            c = (c >> 1) ^ 0xA001 if c & 1 else c >> 1
    return bytes((c & 0xFF, c >> 8))


def frame(payload):
    out = bytearray([0xAB])
    for b in payload + crc(payload):
        out += bytes((0xAA, ~b & 0xFF)) if b in (0xAA, 0xAB, 0xAC) else bytes((b,))
    return bytes(out) + b'\xac'


def answer(st, line, p):
    fast = st['speed'] == 115200
    if p[:2] == b'\x10\x00':
        if p[2:26] == b'PacketsTransportComSpeed':
            st['speed'] = int.from_bytes(p[26:30], 'little')
            return p[:2] + b'okp'
        if p[2:] in (b'StartPacketsTransport', b'StopPacketsTransport'):
            return p[:2] + b'OK'
        return None
    dev = None if fast or st['conc'] is None else SITE[(line, st['conc'])]
    if p[:3] == b'\x01\x04\x04' and dev and p[3] in dev['a'] and p[4:] in (b'+tran', b'+norm'):  # afalink open / close
        st['afa'] = p[3] if p[4:] == b'+tran' else None
        return bytes((4, p[3], 1, 4)) + b'+OK'
    if p[0] == 1 and (line, p[1]) in SITE:  # concentrator
        i = p[1]
        if p[2:] == b'vs\x00' and fast == (st['conc'] != i):
            return p[:2] + b'KA02.10'
        if p[2:] == b'+tran' and fast:
            st.update(conc=i, afa=None, ble=None)
            return p[:2] + b'OK'
        if p[2:] == b'+norm' and st['conc'] == i and not fast:
            st.update(conc=None, afa=None, ble=None)
            return p[:2] + b'OK'
        return None
    if not dev:
        return None
    sensors = FC if st['afa'] else dev['s']
    i, cmd = p[3], p[:3] + p[4:]
    pre = bytes((p[2], i, 0x43, 0x21))
    if cmd == b'C!\x02t' and i in sensors:
        if (line, st['conc'], i) == DROP and not st['afa']:
            st['n'] += 1
            if st['n'] % 4 == 0:
                return None
        return pre + b't' + (b'FC01.02' if st['afa'] else b'CU03.07')
    if cmd == b'C!\x02+tran' and i in dev['b']:
        st['ble'] = i
        return pre + b'+s1OK'
    if cmd == b'C!\x08t' and st['ble'] == i:
        return pre + b'tBL02.00'
    if cmd == b'C!\x03t' and i in dev['v']:
        return pre + b'TC04.01'
    if cmd == b'C!\x07t' and i in dev['x']:
        return pre + b'TC05.00'
    if cmd == b'C!\x04vs' and i in dev['a']:
        return pre + b'vAL01.03'
    if p[:3] == b'\x00\x00\x02' and i in sensors:
        cal = sensors[i]
        if p[4:] == b'k':
            return bytes((2, i, 0, 0)) + b'k' + struct.pack('<HHB', *cal)
        if p[4:] == b'KWYS\n':
            return bytes((2, i)) + (b'ER' if cal[0] < 190 else b'OK')
        if p[4:] == b'KALIB':
            return bytes((2, i)) + b'OK'
    return None


class Session(socketserver.BaseRequestHandler):
    def handle(self):
        line = self.server.server_address[1] - self.server.base
        st = dict(speed=115200, conc=None, afa=None, ble=None, n=0)
        while True:
            data = self.request.recv(2048)
            if not data:
                return
            if len(data) < 5 or data[0] != 0xAB or data[-1] != 0xAC or crc(data[1:-3]) != data[-3:-1]:
                continue
            reply = answer(st, line, data[1:-3])
            if reply:
                self.request.sendall(frame(reply))


if __name__ == '__main__':
    ap = argparse.ArgumentParser()
    ap.add_argument('--host', default='127.0.0.1')
    ap.add_argument('--base-port', type=int, default=4044)
    ap.add_argument('--lines', default='1,2')
    args = ap.parse_args()
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    servers = []
    for line in map(int, args.lines.split(',')):
        srv = socketserver.ThreadingTCPServer((args.host, args.base_port + line), Session)
        srv.base = args.base_port
        servers.append(srv)
        print('line %d: listening on %s:%d' % (line, args.host, args.base_port + line), flush=True)
    for srv in servers[1:]:
        threading.Thread(target=srv.serve_forever, daemon=True).start()
    servers[0].serve_forever()
