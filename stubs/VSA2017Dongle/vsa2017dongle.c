/*
 * Stand-in for a VSA2017 dongle on its USB virtual COM port.
 *
 * It opens a pseudo-terminal (raw mode) and appends its line to the devices file named by the
 * environment variable TSA_DEVICES_FILE (TAB-separated: interface path, serial number, Linux
 * path of the pty slave), so the device enumeration stand-in lists it like a Windows COM port
 * with VID 0483 / PID 5740 and serial number VS63800001. On SIGTERM or SIGINT it removes that
 * line again.
 *
 * It then acts as the dongle (packet layouts as in src/Protocol/VSA2017VirtualCOM.cs):
 *   - reads command packets  DLE, ID, subID(2), N(2), payload(N), checksum(4), DLE, ETX  and
 *     answers each with the 12-byte ack  DLE, ID|0x80, code(2), 0, 0, checksum(4), DLE, ETX;
 *   - after a ConfigDongle packet with the run bit (ptlMode bit 15, bit 7 of byte 25) set, it
 *     streams data packets: 16-byte header (bytes 0-11 zero, 12 frame counter, 13 kind,
 *     14-15 payload length), then ptlTxPoints points of 4 bytes, one packet a sweep or capture
 *     (ptlMainPeriod us a point in PLL mode, a capture otherwise; at least 50 ms; skipped while
 *     the previous one is still unread). The registers are read as DongleParameter.VSA2017
 *     sets them:
 *       ptlMode bits 10-9 = 0x0200: spectrum (kind 1), point k at ptlFrequency +
 *         k * ptlStepFrequency through the PLL RBW filter ptlRBWTableIndex, unsigned 32-bit
 *         power P with 10 log10(P) the raw level;
 *       otherwise IQ samples (kind 0; I, Q signed 16-bit) from the LO ptlFrequency at the
 *         sample rate 72 MHz / ((ptlADCTrgoPrescaler + 1)(ptlADCTrgoPeriod + 1)) /
 *         ptlCICLoopCount * ptlDDSIncrement / 2^32, amplitude A with 20 log10(A) the raw
 *         level. Without demodulation the tone sits at its offset from the LO, written so that
 *         Q + jI (the order the form feeds its FFT) turns at +offset; with a demodulation mode
 *         (DemodulationMode after the registers) the samples are the baseband I + jQ of an
 *         AM/FM/PM tone or of random MSK/GMSK/BPSK/QPSK/8PSK symbols (SamplesDividedBySymbol
 *         samples a symbol);
 *       the raw level is the level in dBm + 100 dB: the dongle corrects its data for the gain
 *         it set (attenuator, preamplifier, VGC), so a signal of L dBm reads L + 100 dB.
 *   The test signal is a tone given by TSA_TEST_SIGNAL="<frequency Hz>,<level dBm>" (default
 *   "1000000000,-30") over a noise floor around -90 dBm.
 * It keeps a slave descriptor open itself, so the port survives the program closing and
 * reopening it.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <math.h>
#include <poll.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define DLE 0x10
#define ETX 0x03
#define ID_CONFIG_DONGLE 0x01
#define ID_SEND_CALIBRATION_TABLE 0x02

/* Protocol.VSA2017VirtualCOM.ErrorType */
#define OK 0
#define CHECKSUM_ERROR 1
#define COMMAND_ID_ERROR 2
#define DATA_LENGTH_ERROR 3

/* DongleParameter.VSA2017.DemodulationMode */
enum { DEMOD_NULL, DEMOD_AM, DEMOD_FM, DEMOD_PM, DEMOD_MSK, DEMOD_GMSK, DEMOD_BPSK, DEMOD_QPSK, DEMOD_8PSK };

#define CONFIG_PAYLOAD 60
#define DATA_MODE_MASK 0x0600
#define PLL_DATA_MODE 0x0200
#define FRAME_MIN_MS 50
#define TIMER_CLOCK 72e6
#define RAW_LEVEL_OFFSET_DB 100.0
#define NOISE_DBM -90.0
#define INTERFACE_PATH "\\\\?\\usb#vid_0483&pid_5740#VS63800001#{86e0d1e0-8089-11d0-9ce4-08003e301f73}"
#define SERIAL_NUMBER "VS63800001"

static int master_fd = -1, slave_fd = -1;
static char slave_path[256];
static const char *devices_file;
static volatile sig_atomic_t quit;

/* settings of the last ConfigDongle packet */
static struct
{
    uint64_t frequency;
    uint64_t step;
    uint16_t points;
    uint16_t mode;
    uint32_t main_period;
    uint16_t prescaler;
    uint16_t period;
    uint16_t tx_points;
    uint8_t cic_loop;
    uint8_t rbw_index;
    uint32_t dds_increment;
    uint8_t demodulation;
    uint16_t samples_per_symbol;
} cfg;
static int running;
static long long frame_ms;

/* PLL RBW filters in Hz, indexed by ptlRBWTableIndex */
static const double pll_rbw[] = { 1000, 3000, 10000, 30000, 100000, 300000, 1000000 };

static uint8_t in_buf[70000];
static size_t in_len;
static long long last_in_ms;
static uint8_t *out_buf;
static size_t out_len, out_pos, out_cap;
static long long next_frame_ms;
static uint8_t frame_counter;
static uint64_t sample_counter;
static double msk_phase;
static unsigned int seed = 4321;
static double tone_hz = 1e9, tone_dbm = -30.0;

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

static uint64_t get_le(const uint8_t *p, int bytes)
{
    uint64_t v = 0;
    for (int i = bytes - 1; i >= 0; i--)
        v = (v << 8) | p[i];
    return v;
}

static void put_le(uint8_t *p, uint64_t v, int bytes)
{
    for (int i = 0; i < bytes; i++)
        p[i] = (uint8_t)(v >> (8 * i));
}

static void out_reserve(size_t n)
{
    if (out_len + n > out_cap)
    {
        out_cap = out_len + n + 1024;
        out_buf = realloc(out_buf, out_cap);
    }
}

/* ---- devices file ---- */

static void add_device_line(void)
{
    FILE *f = fopen(devices_file, "a");
    if (!f)
    {
        perror(devices_file);
        exit(1);
    }
    fprintf(f, "%s\t%s\t%s\n", INTERFACE_PATH, SERIAL_NUMBER, slave_path);
    fclose(f);
}

static void remove_device_line(void)
{
    FILE *f = fopen(devices_file, "r");
    if (!f)
        return;
    char *kept = NULL, *line = NULL;
    size_t kept_len = 0, size = 0;
    ssize_t n;
    char tail[300];
    snprintf(tail, sizeof tail, "\t%s", slave_path);
    while ((n = getline(&line, &size, f)) >= 0)
    {
        size_t len = strcspn(line, "\r\n");
        size_t tail_len = strlen(tail);
        if (len >= tail_len && strncmp(line + len - tail_len, tail, tail_len) == 0)
            continue;
        kept = realloc(kept, kept_len + n);
        memcpy(kept + kept_len, line, n);
        kept_len += n;
    }
    fclose(f);
    free(line);
    f = fopen(devices_file, "w");
    if (f)
    {
        if (kept_len)
            fwrite(kept, 1, kept_len, f);
        fclose(f);
    }
    free(kept);
}

/* ---- test signal ---- */

static double uniform(void)
{
    return (rand_r(&seed) + 1.0) / ((double)RAND_MAX + 2.0);
}

static double gaussian(void)
{
    return sqrt(-2.0 * log(uniform())) * cos(2.0 * M_PI * uniform());
}

static uint32_t symbol_of(uint64_t k, uint32_t order)
{
    uint64_t x = k * 0x9E3779B97F4A7C15ULL;
    x ^= x >> 29;
    x *= 0xBF58476D1CE4E5B9ULL;
    x ^= x >> 32;
    return (uint32_t)(x % order);
}

static void append_spectrum(uint8_t *p, uint16_t n)
{
    double rbw = pll_rbw[cfg.rbw_index < 7 ? cfg.rbw_index : 6];
    for (uint16_t k = 0; k < n; k++)
    {
        double f = (double)cfg.frequency + (double)cfg.step * k;
        double x = (f - tone_hz) / (rbw / 2.0);
        double mw = pow(10.0, NOISE_DBM / 10.0) * -log(uniform()) + pow(10.0, (tone_dbm - 3.0103 * x * x) / 10.0);
        double power = mw * pow(10.0, RAW_LEVEL_OFFSET_DB / 10.0);
        if (power < 1.0)
            power = 1.0;
        if (power > 2147483647.0)
            power = 2147483647.0;
        put_le(p + 4 * k, (uint32_t)power, 4);
    }
}

static int16_t clamp16(double v)
{
    if (v > 32767.0)
        return 32767;
    if (v < -32768.0)
        return -32768;
    return (int16_t)lrint(v);
}

static double sample_rate(void)
{
    double rate = TIMER_CLOCK / ((cfg.prescaler + 1.0) * (cfg.period + 1.0)) / (cfg.cic_loop ? cfg.cic_loop : 1)
                  * cfg.dds_increment / 4294967296.0;
    return rate > 0 ? rate : 1e6;
}

static void append_iq(uint8_t *p, uint16_t n)
{
    double fs = sample_rate();
    double a = pow(10.0, (tone_dbm + RAW_LEVEL_OFFSET_DB) / 20.0);
    double sigma = pow(10.0, (NOISE_DBM + RAW_LEVEL_OFFSET_DB) / 20.0) / sqrt(2.0);
    double fm = 4.0 * fs / n; /* modulating tone: 4 periods a packet */
    uint32_t sps = cfg.samples_per_symbol ? cfg.samples_per_symbol : 8;
    for (uint16_t k = 0; k < n; k++)
    {
        uint64_t s = sample_counter++;
        double t = s / fs;
        double i, q;
        if (cfg.demodulation == DEMOD_NULL)
        {
            double theta = 2.0 * M_PI * fmod((tone_hz - (double)cfg.frequency) * t, 1.0);
            /* Q + jI = a e^(j theta) */
            q = a * cos(theta);
            i = a * sin(theta);
        }
        else
        {
            double m = sin(2.0 * M_PI * fm * t), phi = 0.0, mag = a;
            uint64_t sym = s / sps;
            double tau = (double)(s % sps) / sps;
            if (cfg.demodulation == DEMOD_AM)
                mag = a * (1.0 + 0.5 * m);
            else if (cfg.demodulation == DEMOD_FM)
                phi = (fs / 20.0) / fm * -cos(2.0 * M_PI * fm * t); /* deviation fs/20 */
            else if (cfg.demodulation == DEMOD_PM)
                phi = 1.0 * m;
            else if (cfg.demodulation == DEMOD_MSK || cfg.demodulation == DEMOD_GMSK)
            {
                /* the phase moves by +-90 degrees over each symbol */
                phi = msk_phase;
                msk_phase += (symbol_of(sym, 2) ? 1.0 : -1.0) * (M_PI / 2.0) / sps;
            }
            else
            {
                uint32_t order = cfg.demodulation == DEMOD_BPSK ? 2 : cfg.demodulation == DEMOD_QPSK ? 4 : 8;
                double offset = cfg.demodulation == DEMOD_QPSK ? M_PI / 4.0 : 0.0;
                double p0 = 2.0 * M_PI * symbol_of(sym - 1, order) / order + offset;
                double p1 = 2.0 * M_PI * symbol_of(sym, order) / order + offset;
                /* raised-cosine move from the previous symbol point to this one */
                double w = (1.0 - cos(M_PI * tau)) / 2.0;
                double re = (1 - w) * cos(p0) + w * cos(p1), im = (1 - w) * sin(p0) + w * sin(p1);
                mag = a * hypot(re, im);
                phi = atan2(im, re);
            }
            i = mag * cos(phi);
            q = mag * sin(phi);
        }
        put_le(p + 4 * k, (uint16_t)clamp16(i + sigma * gaussian()), 2);
        put_le(p + 4 * k + 2, (uint16_t)clamp16(q + sigma * gaussian()), 2);
    }
    msk_phase = fmod(msk_phase, 2.0 * M_PI);
}

static void queue_frame(void)
{
    uint16_t n = cfg.tx_points;
    int spectrum = (cfg.mode & DATA_MODE_MASK) == PLL_DATA_MODE;
    out_reserve(16 + 4 * (size_t)n);
    uint8_t *p = out_buf + out_len;
    memset(p, 0, 12);
    p[12] = frame_counter++;
    p[13] = spectrum ? 1 : 0;
    put_le(p + 14, 4 * (uint32_t)n, 2);
    if (spectrum)
        append_spectrum(p + 16, n);
    else
        append_iq(p + 16, n);
    out_len += 16 + 4 * (size_t)n;
}

/* ---- commands ---- */

static void queue_ack(uint8_t id, uint16_t code)
{
    out_reserve(12);
    uint8_t *p = out_buf + out_len;
    p[0] = DLE;
    p[1] = id | 0x80;
    put_le(p + 2, code, 2);
    p[4] = p[5] = 0;
    uint32_t sum = 0;
    for (int i = 1; i < 6; i++)
        sum += p[i];
    put_le(p + 6, sum, 4);
    p[10] = DLE;
    p[11] = ETX;
    out_len += 12;
}

static void handle_packet(const uint8_t *p, size_t n)
{
    uint8_t id = p[1];
    uint32_t sum = 0;
    for (size_t i = 1; i < n + 6; i++)
        sum += p[i];

    /* A command ends whatever data packet was still being sent, and the data the program has
     * not read yet is dropped (it purges before every command), so the ack is the next thing
     * it reads. */
    out_len = out_pos = 0;
    tcflush(slave_fd, TCIFLUSH);
    /* Bytes already written to the master can still be on their way to the slave's queue. */
    usleep(20000);
    tcflush(slave_fd, TCIFLUSH);

    if (sum != (uint32_t)get_le(p + n + 6, 4))
    {
        queue_ack(id, CHECKSUM_ERROR);
        return;
    }
    if (id == ID_CONFIG_DONGLE)
    {
        if (n < CONFIG_PAYLOAD)
        {
            queue_ack(id, DATA_LENGTH_ERROR);
            return;
        }
        cfg.frequency = get_le(p + 6, 8);
        cfg.step = get_le(p + 14, 8);
        cfg.points = (uint16_t)get_le(p + 22, 2);
        cfg.mode = (uint16_t)get_le(p + 24, 2);
        cfg.main_period = (uint32_t)get_le(p + 26, 4);
        cfg.prescaler = (uint16_t)get_le(p + 30, 2);
        cfg.period = (uint16_t)get_le(p + 32, 2);
        cfg.tx_points = (uint16_t)get_le(p + 36, 2);
        cfg.cic_loop = p[38];
        cfg.rbw_index = p[41];
        cfg.dds_increment = (uint32_t)get_le(p + 50, 4);
        cfg.demodulation = p[63];
        cfg.samples_per_symbol = (uint16_t)get_le(p + 64, 2);
        running = (cfg.mode & 0x8000) && cfg.tx_points > 0 && cfg.tx_points <= 16383;
        /* a PLL sweep takes ptlMainPeriod us a point, a capture ptlMainPeriod us */
        frame_ms = (long long)cfg.main_period * ((cfg.mode & DATA_MODE_MASK) == PLL_DATA_MODE ? cfg.points : 1) / 1000;
        if (frame_ms < FRAME_MIN_MS)
            frame_ms = FRAME_MIN_MS;
        sample_counter = 0;
        msk_phase = 0.0;
        next_frame_ms = now_ms() + frame_ms;
        queue_ack(id, OK);
    }
    else if (id == ID_SEND_CALIBRATION_TABLE)
        queue_ack(id, OK);
    else
        queue_ack(id, COMMAND_ID_ERROR);
}

static void parse_input(void)
{
    for (;;)
    {
        size_t skip = 0;
        while (skip < in_len && in_buf[skip] != DLE)
            skip++;
        memmove(in_buf, in_buf + skip, in_len - skip);
        in_len -= skip;
        if (in_len < 6)
            return;
        size_t n = in_buf[4] | (in_buf[5] << 8);
        if (in_len < n + 12)
            return;
        if (in_buf[n + 10] == DLE && in_buf[n + 11] == ETX)
        {
            handle_packet(in_buf, n);
            memmove(in_buf, in_buf + n + 12, in_len - n - 12);
            in_len -= n + 12;
        }
        else
        {
            /* not a packet start: look for the next DLE */
            memmove(in_buf, in_buf + 1, in_len - 1);
            in_len--;
        }
    }
}

static void on_signal(int sig)
{
    (void)sig;
    quit = 1;
}

int main(void)
{
    devices_file = getenv("TSA_DEVICES_FILE");
    if (!devices_file)
    {
        fprintf(stderr, "vsa2017dongle: set TSA_DEVICES_FILE\n");
        return 1;
    }
    const char *signal_text = getenv("TSA_TEST_SIGNAL");
    if (signal_text)
    {
        char *end;
        double f = strtod(signal_text, &end);
        if (end != signal_text && *end == ',')
        {
            tone_hz = f;
            tone_dbm = strtod(end + 1, NULL);
        }
    }

    master_fd = posix_openpt(O_RDWR | O_NOCTTY);
    if (master_fd < 0 || grantpt(master_fd) < 0 || unlockpt(master_fd) < 0 || ptsname_r(master_fd, slave_path, sizeof slave_path) != 0)
    {
        perror("vsa2017dongle: pty");
        return 1;
    }
    /* held open so the pty stays up while the program closes and reopens its side */
    slave_fd = open(slave_path, O_RDWR | O_NOCTTY);
    struct termios tio;
    if (slave_fd < 0 || tcgetattr(slave_fd, &tio) < 0)
    {
        perror(slave_path);
        return 1;
    }
    cfmakeraw(&tio);
    tcsetattr(slave_fd, TCSANOW, &tio);
    fcntl(master_fd, F_SETFL, fcntl(master_fd, F_GETFL) | O_NONBLOCK);

    struct sigaction sa;
    memset(&sa, 0, sizeof sa);
    sa.sa_handler = on_signal;
    sigaction(SIGTERM, &sa, NULL);
    sigaction(SIGINT, &sa, NULL);
    signal(SIGPIPE, SIG_IGN);

    add_device_line();
    printf("%s\n", slave_path);
    fflush(stdout);

    while (!quit)
    {
        long long now = now_ms();
        if (running && out_pos == out_len && now >= next_frame_ms)
        {
            /* A frame the program is not there to read (the last one still unread) is skipped,
             * as the USB link would drop it. */
            int unread = 0;
            ioctl(slave_fd, FIONREAD, &unread);
            if (unread == 0)
            {
                out_len = out_pos = 0;
                queue_frame();
            }
            next_frame_ms = next_frame_ms + frame_ms > now ? next_frame_ms + frame_ms : now + frame_ms;
        }
        if (in_len && now - last_in_ms > 500)
            in_len = 0; /* a partial packet that never completed */

        struct pollfd p = { master_fd, POLLIN | (out_pos < out_len ? POLLOUT : 0), 0 };
        int wait = running && out_pos == out_len ? (int)(next_frame_ms - now) : 100;
        if (wait < 0)
            wait = 0;
        if (wait > 100)
            wait = 100;
        int r = poll(&p, 1, wait);
        if (r < 0)
            continue;
        if (p.revents & (POLLHUP | POLLERR))
        {
            usleep(100000);
            continue;
        }
        if (p.revents & POLLIN)
        {
            ssize_t k = read(master_fd, in_buf + in_len, sizeof in_buf - in_len);
            if (k > 0)
            {
                in_len += (size_t)k;
                last_in_ms = now_ms();
                parse_input();
                if (in_len == sizeof in_buf)
                    in_len = 0;
            }
            else if (k < 0 && errno == EIO)
                usleep(100000);
        }
        if ((p.revents & POLLOUT) && out_pos < out_len)
        {
            ssize_t k = write(master_fd, out_buf + out_pos, out_len - out_pos);
            if (k > 0)
                out_pos += (size_t)k;
            else if (k < 0 && errno == EIO)
            {
                out_len = out_pos = 0;
                usleep(100000);
            }
        }
        if (out_pos == out_len)
            out_len = out_pos = 0;
    }

    remove_device_line();
    return 0;
}
