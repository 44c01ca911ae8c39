#!/usr/bin/env python3
# Stand-in for the tube & label marker printer, which cannot be had on this machine. It is not
# the printer's firmware: it only answers the frame protocol the program's code speaks (as the
# code in src/ sends and reads it), on stdin/stdout as binary, so the program can run.
# It keeps the state that set commands change, answers reads from it, and plays a print job back
# the way frm_Print's print loop expects, growing the statistics and the ribbon usage.
# start.sh puts it behind socat, which links the other end of a pseudo-terminal as /dev/ttyUSB<n>.
#
# Injecting a printer error: with --error-file PATH, if PATH exists when the next label is due,
# the job holds and Reply_Printer_Error_Status is sent with the bits written in the file (decimal
# or 0x.., empty = 2, ribbon out). Resume (5) or stop (6) clears it and removes the file;
# removing the file clears it too (status 0 is sent and the job goes on).
import argparse, datetime, json, os, select, struct, sys, time

# Command codes: requests, and reply = request + 0x70 unless named here.
MACHINE_RESET = 0x10
HEARTBEAT = 0x11
READ_MACHINE_STATUS = 0x12
SET_FACTORY_CALIBRATION = 0x13
MOTOR_MOVE_CONTROL = 0x14
READ_MCU_INFORMATION = 0x15
READ_FONT_FILE_INFORMATION = 0x16
READ_FONT_TYPE_INFORMATION = 0x17
READ_RIBBON_UNIQUE_CODE = 0x18
READ_FACTORY_CALIBRATION = 0x19
READ_STATISTICS_SUMMARY = 0x1A
ENABLE_BLE_MODULE = 0x1B
SET_DATE_AND_TIME = 0x1C
READ_DATE_AND_TIME = 0x1D
SET_MATERIAL_PRINTING_PARAMETERS = 0x1E
READ_MATERIAL_PRINTING_PARAMETERS = 0x1F
READ_BLE_MODULE_STATE = 0x20
CONNECTION_REQUEST = 0x23
READ_RFID_CONTENT = 0x24
READ_MATERIAL_STATISTICS = 0x25
READ_DEVICE_STATISTICS = 0x26
SET_FACTORY_DEVICE_INFORMATION = 0x27
READ_FACTORY_DEVICE_INFORMATION = 0x28
READ_USED_CASSETTE_LIST = 0x29
SET_DEVICE_CONFIGURATION = 0x2A
READ_DEVICE_CONFIGURATION = 0x2B
READ_HARDWARE_STATUS = 0x2C
READ_BLE_DISPLAY_STATE = 0x2E
SET_BLE_DISPLAY_STATE = 0x2F
FW_UPDATE_FIRST, FW_WRITE_FLASH = 0x30, 0x35      # 0x30..0x35 firmware update steps
BMP_UPDATE_FIRST, BMP_WRITE_FLASH = 0x38, 0x3D    # 0x38..0x3D bitmap update steps
MOTOR_SPEED_CONTROL = 0x42
READ_MOTOR_SPEED = 0x43
READ_CUTTER_DEPTH = 0x44
SET_CUTTER_DEPTH = 0x45
READ_SENSOR_STATE = 0x46
PRINT_A_SEGMENT = 0x61
REPLY_PRINTING_STATE = 0x62
REPORT_REPEATING_SCHEDULE = 0x63
REPLY_PRINTER_ERROR_STATUS = 0x64
PRINTING_ACTION_CONTROL = 0x66
REPLY = 0x70
RESET_COMPLETELY = 0x80
REPORT_MACHINE_STATUS = 0x82
ACK_UPDATE = 0xA0
REPLY_SENSOR_STATE = 0xB5          # the literal Common.Get_Read_Sensor_State compares

# Reply_Printing_State values and Printing_Action_Control codes
STARTED, BUFFER_CLEAR, FINISHED_FULL_CUT, STOPPED = 2, 3, 5, 7
PAUSE, RESUME, STOP, START_OF_SET = 0, 5, 6, 7

MODEL = 0x81                        # ME_1 series; also the RFID XOR key
SIZES = [7, 3, 3, 7]                # sizes per material (tube, label, plate, shrink): frm_Main.SetupItemsAndButtons.cs
PX_PER_MM = 300 / 25.4
# Fonts 1..7 (id = base 0x10 + number): heights/widths as frm_Main.SetupItemsAndButtons.cs's defaults.
FONTS = [(18, 12), (24, 16), (36, 24), (48, 28), (60, 32), (72, 42), (84, 52)]
CODE_RANGES = {0x10: [(0x20, 0x7E), (0x391, 0x3A1), (0x3A3, 0x3A9), (0x3B1, 0x3C9), (0x2460, 0x24FF),
                      (0x3200, 0x321E), (0x3220, 0x32CF), (0xE010, 0xE053)],
               0x20: [(0x4E00, 0x9FEF)]}


def u16(v): return struct.pack('>H', v & 0xFFFF)
def u32(v): return struct.pack('>I', v & 0xFFFFFFFF)
def text(s, n, enc='ascii'): return s.encode(enc)[:n].ljust(n, b'\0')
def dt7(d): return struct.pack('>HBBBBB', d.year, d.month, d.day, d.hour, d.minute, d.second)
def sn(d): return (((((d.year - 2000) * 12 + d.month - 1) * 31 + d.day - 1) * 24 + d.hour) * 60 + d.minute) * 60 + d.second


class Printer:
    def __init__(self, error_file, speed):
        self.error_file, self.speed = error_file, speed
        self.clock_offset = datetime.timedelta(0)
        self.started = time.monotonic()
        self.power_on = self.now()
        self.device_config = bytes([0, 5, 0, 0, 1, 0])   # darkness offset, LCD, language, low speed, beeper, power saving
        self.calibration = bytearray([2, 1, 0, 0, 3, 0])  # H, V, half, full, darkness, H_Tube
        self.material = {}       # (MT, MS) -> [H, V, half, full]
        self.cutter = {}         # (MT, MS) -> [half, full]
        self.motor = {}          # (MT, MS) -> [m1, m2, m3] (us, none 0)
        self.printer_id, self.serial, self.name = 180000500, 'ET81A24000500', ''   # name: no alias set yet
        self.sales_area, self.core_serial = bytes(8), 'CORE24000500'
        self.ble_enabled, self.ble_display = 0, 0
        # statistics (lengths in dots at 300 dpi)
        self.total_length, self.seconds, self.half_cuts, self.full_cuts = 0, 36000, 0, 0
        self.length_per_material = [0, 0, 0, 0]
        self.mat_stats = [[[0, 0, 0, 0] for _ in range(n)] for n in SIZES]   # half, full, times, length
        # the ribbon cassette
        self.rsn, self.capacity, self.used, self.used_here = 100002345, int(100000 * PX_PER_MM), 500000, 0
        self.made = sn(datetime.datetime(2024, 3, 1, 8, 0, 0))
        self.first_use = self.last_use = sn(self.now())
        # the print job
        self.job, self.next_at, self.paused, self.error, self.count = [], 0.0, False, 0, 0

    def now(self):
        return datetime.datetime.now() + self.clock_offset

    # ---- replies -------------------------------------------------------------------------
    def handle(self, cmd, p):
        """Answers one request; returns (reply code, payload) or None for no reply."""
        key = (p[0], p[1]) if len(p) >= 2 else (0, 0)
        if cmd == HEARTBEAT:
            return cmd + REPLY, b''
        if cmd == MACHINE_RESET:
            self.job, self.paused, self.error = [], False, 0
            time.sleep(0.2)
            return RESET_COMPLETELY, b''
        if cmd == READ_MACHINE_STATUS:
            action = 4 if self.error else 3 if self.paused and self.job else 2 if self.job else 0
            return REPORT_MACHINE_STATUS, bytes([action, 0, 0, 0, 0]) + u16(300) + b'\0'
        if cmd == SET_FACTORY_CALIBRATION:
            self.calibration[:len(p[:6])] = p[:6]
            return cmd + REPLY, b''
        if cmd == READ_FACTORY_CALIBRATION:
            return cmd + REPLY, bytes(self.calibration)
        if cmd == MOTOR_MOVE_CONTROL:
            return cmd + REPLY, p[:1]
        if cmd == READ_MCU_INFORMATION:
            return cmd + REPLY, (bytes.fromhex('003600283132510933383731') + bytes(8) + bytes([0x01, 0x36])
                                 + dt7(datetime.datetime(2024, 5, 20, 10, 30, 0)) + bytes([MODEL]) + b'0107')
        if cmd == READ_FONT_FILE_INFORMATION:
            return cmd + REPLY, text('ETFONT_STUB.BIN', 128) + text('2023/03/01 10:00:00', 32) + bytes([2, 0x10, 0x20])
        if cmd == READ_FONT_TYPE_INFORMATION:
            base = p[0] if p else 0
            fonts = FONTS if base == 0x10 else []
            ranges = CODE_RANGES.get(base, [])
            return cmd + REPLY, (bytes([base, len(fonts)]) + b''.join(bytes([base + i + 1, h, w]) for i, (h, w) in enumerate(fonts))
                                 + bytes([len(ranges)]) + b''.join(u16(a) + u16(b) for a, b in ranges))
        if cmd == READ_RIBBON_UNIQUE_CODE:
            return cmd + REPLY, bytes.fromhex('E00401502A3B4C5D') + u32(self.rsn) + bytes(12)
        if cmd == READ_STATISTICS_SUMMARY:
            seconds = self.seconds + int(time.monotonic() - self.started)
            return cmd + REPLY, (dt7(self.power_on) + u32(self.total_length) + u32(seconds)
                                 + b''.join(u32(v) for v in self.length_per_material) + u32(self.half_cuts) + u32(self.full_cuts))
        if cmd == ENABLE_BLE_MODULE:
            self.ble_enabled = 1 if p and p[0] else 0
            return cmd + REPLY, bytes([self.ble_enabled])
        if cmd == READ_BLE_MODULE_STATE:
            return cmd + REPLY, bytes([4 if self.ble_enabled else 3])
        if cmd == SET_BLE_DISPLAY_STATE:
            self.ble_display = 1 if p and p[0] else 0
            return cmd + REPLY, bytes([self.ble_display])
        if cmd == READ_BLE_DISPLAY_STATE:
            return cmd + REPLY, bytes([self.ble_display])
        if cmd == SET_DATE_AND_TIME:
            try:
                y, mo, d, h, mi, s = struct.unpack('>HBBBBB', p[:7])
                self.clock_offset = datetime.datetime(y, mo, d, h, mi, s) - datetime.datetime.now()
            except (struct.error, ValueError):
                pass
            return cmd + REPLY, dt7(self.now())
        if cmd == READ_DATE_AND_TIME:
            return cmd + REPLY, dt7(self.now())
        if cmd == SET_MATERIAL_PRINTING_PARAMETERS:
            self.material[key] = list(p[2:6].ljust(4, b'\0'))
            return cmd + REPLY, b''
        if cmd == READ_MATERIAL_PRINTING_PARAMETERS:
            return cmd + REPLY, bytes(key) + bytes(self.material.get(key, [0, 0, 0, 0]))
        if cmd == CONNECTION_REQUEST:
            if p and p[0]:
                self.count = 0
            return cmd + REPLY, b'\x01'
        if cmd == READ_RFID_CONTENT:
            return cmd + REPLY, self.rfid()
        if cmd == READ_MATERIAL_STATISTICS:
            mt = p[0] if p and p[0] < len(SIZES) else 0
            return cmd + REPLY, bytes([mt]) + b''.join(u32(v) for rec in self.mat_stats[mt] for v in rec)
        if cmd == READ_DEVICE_STATISTICS:
            return cmd + REPLY, bytes(64)
        if cmd == SET_FACTORY_DEVICE_INFORMATION and len(p) >= 76:
            self.printer_id = struct.unpack('>I', p[:4])[0]
            self.serial = p[4:20].split(b'\0')[0].decode('ascii', 'replace')
            self.name = p[20:52].decode('utf-16-le', 'replace').rstrip('\0')
            self.core_serial = p[60:76].split(b'\0')[0].decode('ascii', 'replace')
            return cmd + REPLY, b''
        if cmd == READ_FACTORY_DEVICE_INFORMATION:
            return cmd + REPLY, (u32(self.printer_id) + text(self.serial, 16) + text(self.name, 32, 'utf-16-le')
                                 + self.sales_area + text(self.core_serial, 16) + u16(1) + bytes([1, 0]))
        if cmd == READ_USED_CASSETTE_LIST:
            return cmd + REPLY, u32(self.rsn) + u32(self.used) + u32(self.used_here) + u32(self.last_use)
        if cmd == SET_DEVICE_CONFIGURATION:
            self.device_config = bytes(p[:6]).ljust(6, b'\0')
            return cmd + REPLY, b''
        if cmd == READ_DEVICE_CONFIGURATION:
            return cmd + REPLY, self.device_config
        if cmd == READ_HARDWARE_STATUS:
            return cmd + REPLY, bytes([1, 1, 0, 1, 0x10, 0x01]) + u32(32 << 20)
        if FW_UPDATE_FIRST <= cmd <= FW_WRITE_FLASH or BMP_UPDATE_FIRST <= cmd <= BMP_WRITE_FLASH:
            if cmd in (FW_WRITE_FLASH, BMP_WRITE_FLASH):
                send(ACK_UPDATE, b'\0')
                time.sleep(0.05)           # the printer restarts after the flash write
                return RESET_COMPLETELY, b''
            return ACK_UPDATE, b'\0'
        if cmd == MOTOR_SPEED_CONTROL:
            m = self.motor.setdefault(key, [500, 1000, 1000])
            for i in range(min(3, (len(p) - 2) // 2)):
                m[i] = struct.unpack('>H', p[2 + 2 * i:4 + 2 * i])[0]
            return cmd + REPLY, b''
        if cmd == READ_MOTOR_SPEED:
            return cmd + REPLY, bytes(key) + b''.join(u16(v) for v in self.motor.get(key, [500, 1000, 1000]))
        if cmd == SET_CUTTER_DEPTH:
            self.cutter[key] = [p[3] if len(p) > 3 else 0, p[5] if len(p) > 5 else 0]   # low bytes of the u16s
            return cmd + REPLY, b''
        if cmd == READ_CUTTER_DEPTH:
            return cmd + REPLY, bytes(key) + bytes(self.cutter.get(key, [0, 0]))
        if cmd == READ_SENSOR_STATE:
            return REPLY_SENSOR_STATE, bytes([0x08, 0]) + u16(300)   # material present, cover closed, 30.0 C
        if cmd == PRINT_A_SEGMENT:
            self.print_segment(p)
            return None
        if cmd == PRINTING_ACTION_CONTROL and p:
            return self.action(p[0])
        return None

    def rfid(self):
        pages = [bytes(4)] * 40
        pages[0] = bytes([0x1D, 0x53, 0x54, 0x42])
        pages[8] = bytes([0, 0, 2, 3])           # [40] printed as a number, [41] index into "0123456789ABC"
        pages[9] = bytes([11, 0, 0, 1 << 2])     # [42] 11 or 12, [45] ribbon type 0, cassette type 1
        for i, v in enumerate([self.rsn, self.made, self.capacity, self.used, self.first_use, self.last_use]):
            pages[10 + i] = u32(v)
        pages[16] = b'K001'
        pages[18], pages[19] = u32(self.printer_id), u32(self.used_here)   # machine 0 of 11
        return b'\x01' + bytes(b ^ MODEL for b in b''.join(pages))

    # ---- the print job -------------------------------------------------------------------
    def print_segment(self, p):
        try:
            seg = json.loads(p.decode('ascii'))
            mt, ms, copies, st = seg['MT'], seg['MS'], max(1, seg['SP']), seg['ST']
            length = seg['BK'][0]['BP'] + seg['SR'] + seg['SO']
        except (ValueError, KeyError, IndexError, TypeError) as e:
            log('bad Print_a_Segment: %s' % e)
            return
        mt = min(mt, 3)
        ms = min(ms, SIZES[mt] - 1)
        seconds = length / PX_PER_MM / self.speed
        steps = [(0, lambda: send(REPLY_PRINTING_STATE, bytes([STARTED])))]
        steps += [(seconds, self.label_step(mt, ms, length, st == 0 and i == copies - 1)) for i in range(copies)]
        # the cut after the last label: long enough for the PC's sensor request to be answered first
        steps += [(0.1, lambda: send(REPLY_PRINTING_STATE, bytes([FINISHED_FULL_CUT if st == 0 else BUFFER_CLEAR])))]
        if not self.job:
            self.next_at = time.monotonic()
        self.job += steps

    def label_step(self, mt, ms, length, full_cut):
        def step():
            if self.error_file and os.path.exists(self.error_file):
                try:
                    with open(self.error_file) as f:
                        self.error = int(f.read().strip() or '2', 0) & 0xFF or 2
                except (OSError, ValueError):
                    self.error = 2
                send(REPLY_PRINTER_ERROR_STATUS, bytes([self.error]))
                return False
            self.total_length += length
            self.length_per_material[mt] += length
            rec = self.mat_stats[mt][ms]
            rec[1 if full_cut else 0] += 1
            rec[2] += 1
            rec[3] += length
            if full_cut:
                self.full_cuts += 1
            else:
                self.half_cuts += 1
            self.used += length
            self.used_here += length
            self.last_use = sn(self.now())
            self.count += 1
            send(REPORT_REPEATING_SCHEDULE, u16(self.count))
        return step

    def action(self, code):
        if code == PAUSE:
            self.paused = True
        elif code == RESUME:
            self.clear_error()
            self.paused = False
            self.next_at = time.monotonic()
        elif code == STOP:
            self.clear_error()
            self.job, self.paused = [], False
            return REPLY_PRINTING_STATE, bytes([STOPPED])
        elif code == START_OF_SET:
            self.count = 0
        return None

    def clear_error(self):
        if self.error:
            self.error = 0
            if self.error_file and os.path.exists(self.error_file):
                os.remove(self.error_file)
            send(REPLY_PRINTER_ERROR_STATUS, b'\0')

    def run_due(self):
        """Plays the job's steps whose time has come; returns seconds until the next wake-up."""
        if self.error and not os.path.exists(self.error_file):
            self.clear_error()
            self.next_at = time.monotonic()
        while self.job and not self.paused and not self.error and time.monotonic() >= self.next_at:
            if self.job[0][1]() is False:
                break
            self.job.pop(0)
            if self.job:
                self.next_at = time.monotonic() + self.job[0][0]
        if self.error:
            return 0.1
        if self.job and not self.paused:
            return max(0.0, self.next_at - time.monotonic())
        return None


def frame(cmd, payload):
    body = u16(len(payload) + 1) + bytes([cmd]) + payload
    cs = 0
    for b in body:
        cs ^= b
    return b'\xfe\x55' + body + bytes([cs])


def send(cmd, payload=b''):
    data = frame(cmd, payload)
    while data:                      # one write per frame; loops only on a short write
        data = data[os.write(1, data):]


def log(msg):
    if ARGS.verbose or msg.startswith('bad'):
        sys.stderr.write('printer: %s\n' % msg)
        sys.stderr.flush()


def main():
    printer = Printer(ARGS.error_file, ARGS.speed)
    buf, last_rx = b'', time.monotonic()
    while True:
        timeout = printer.run_due()
        if buf:                      # a partial frame that stops growing is dropped after 1 s
            timeout = 0.2 if timeout is None else min(timeout, 0.2)
        if select.select([0], [], [], timeout)[0]:
            data = os.read(0, 65536)
            if not data:
                return
            buf, last_rx = buf + data, time.monotonic()
        elif buf and time.monotonic() - last_rx > 1.0:
            buf = buf[2:]
        while True:                  # take every whole frame, resynchronising on FE 55
            start = buf.find(b'\xfe\x55')
            buf = buf[start:] if start >= 0 else buf[-1:] if buf.endswith(b'\xfe') else b''
            if len(buf) < 6:
                break
            total = buf[2] * 256 + buf[3] + 5
            if total < 6:
                buf = buf[2:]
                continue
            if len(buf) < total:
                break
            f, cs = buf[:total], 0
            for b in f[2:-1]:
                cs ^= b
            if cs != f[-1]:
                log('bad checksum, frame ignored')
                buf = buf[2:]
                continue
            buf = buf[total:]
            log('request 0x%02X, %d bytes payload' % (f[4], total - 6))
            reply = printer.handle(f[4], f[5:-1])
            if reply:
                send(*reply)


if __name__ == '__main__':
    ap = argparse.ArgumentParser(description='Stand-in for the printer, speaking its frame protocol on stdin/stdout.')
    ap.add_argument('--error-file', help='when this file exists, the next label answers Reply_Printer_Error_Status '
                                         'with the bits written in it (empty = 2, ribbon out)')
    ap.add_argument('--speed', type=float, default=400.0, help='print speed in mm/s (the real printer: 40)')
    ap.add_argument('-v', '--verbose', action='store_true', help='log each request on stderr')
    ARGS = ap.parse_args()
    main()
