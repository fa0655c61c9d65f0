/* Stand-in for the FTDI driver library (ftd2xx) that the USB parts call: a device link is a
 * TCP connection to the controller stand-in (stubs/Controller) on this machine, at FTD2XX_HOST
 * (default 127.0.0.1) and FTD2XX_PORT (default 47100), read when FT_OpenEx is called. FT_Write
 * sends the bytes as they are and FT_Read returns the bytes that come back, waiting at most the
 * read timeout that FT_SetTimeouts set; the library knows nothing of what the bytes mean.
 * Built by build.sh: gcc -shared -fPIC -O2 -o out/libftd2xx.so stubs/ftd2xx.c -lpthread */
#include <arpa/inet.h>
#include <errno.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

typedef uint32_t FT_STATUS;
typedef uint32_t DWORD;

enum
{
	FT_OK = 0,
	FT_INVALID_HANDLE = 1,
	FT_DEVICE_NOT_FOUND = 2,
	FT_DEVICE_NOT_OPENED = 3,
	FT_IO_ERROR = 4,
	FT_INVALID_PARAMETER = 6
};

#define FT_PURGE_RX 1

struct link
{
	int fd;
	DWORD read_timeout;	/* milliseconds; 0 waits for as long as it takes, as the driver's default */
	DWORD write_timeout;
	unsigned char latency;
};

static int64_t now_ms(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

FT_STATUS FT_OpenEx(void *arg, DWORD flags, void **handle)
{
	(void)arg;
	(void)flags;
	if (handle == NULL)
		return FT_INVALID_PARAMETER;
	const char *host = getenv("FTD2XX_HOST");
	const char *port = getenv("FTD2XX_PORT");
	struct sockaddr_in addr = { 0 };
	addr.sin_family = AF_INET;
	addr.sin_port = htons((uint16_t)atoi(port && *port ? port : "47100"));
	if (inet_pton(AF_INET, host && *host ? host : "127.0.0.1", &addr.sin_addr) != 1)
		return FT_DEVICE_NOT_FOUND;
	int fd = socket(AF_INET, SOCK_STREAM, 0);
	if (fd < 0)
		return FT_DEVICE_NOT_OPENED;
	if (connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0)
	{
		close(fd);
		return FT_DEVICE_NOT_FOUND;
	}
	int one = 1;
	setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
	struct link *link = calloc(1, sizeof *link);
	if (link == NULL)
	{
		close(fd);
		return FT_DEVICE_NOT_OPENED;
	}
	link->fd = fd;
	link->latency = 16;
	*handle = link;
	return FT_OK;
}

FT_STATUS FT_Close(void *handle)
{
	struct link *link = handle;
	if (link == NULL)
		return FT_INVALID_HANDLE;
	close(link->fd);
	free(link);
	return FT_OK;
}

FT_STATUS FT_SetTimeouts(void *handle, DWORD read_timeout, DWORD write_timeout)
{
	struct link *link = handle;
	if (link == NULL)
		return FT_INVALID_HANDLE;
	link->read_timeout = read_timeout;
	link->write_timeout = write_timeout;
	struct timeval tv = { write_timeout / 1000, (write_timeout % 1000) * 1000 };
	setsockopt(link->fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);
	return FT_OK;
}

FT_STATUS FT_SetLatencyTimer(void *handle, unsigned char latency)
{
	struct link *link = handle;
	if (link == NULL)
		return FT_INVALID_HANDLE;
	link->latency = latency;
	return FT_OK;
}

FT_STATUS FT_Write(void *handle, void *buffer, DWORD length, DWORD *written)
{
	struct link *link = handle;
	if (link == NULL)
		return FT_INVALID_HANDLE;
	if (buffer == NULL || written == NULL)
		return FT_INVALID_PARAMETER;
	DWORD done = 0;
	while (done < length)
	{
		ssize_t n = send(link->fd, (char *)buffer + done, length - done, MSG_NOSIGNAL);
		if (n < 0 && errno == EINTR)
			continue;
		if (n < 0 && (errno == EAGAIN || errno == EWOULDBLOCK))
			break; /* write timeout: the count tells how much went */
		if (n <= 0)
		{
			*written = done;
			return FT_IO_ERROR;
		}
		done += (DWORD)n;
	}
	*written = done;
	return FT_OK;
}

/* Returns when length bytes have come or the read timeout has run out; a timeout is FT_OK with
 * fewer bytes, as the driver does. A link the other end has closed is FT_IO_ERROR. */
FT_STATUS FT_Read(void *handle, void *buffer, DWORD length, DWORD *received)
{
	struct link *link = handle;
	if (link == NULL)
		return FT_INVALID_HANDLE;
	if (buffer == NULL || received == NULL)
		return FT_INVALID_PARAMETER;
	int64_t deadline = now_ms() + link->read_timeout;
	DWORD done = 0;
	while (done < length)
	{
		int wait = -1;
		if (link->read_timeout != 0)
		{
			int64_t left = deadline - now_ms();
			if (left <= 0)
				break;
			wait = (int)left;
		}
		struct pollfd p = { link->fd, POLLIN, 0 };
		int ready = poll(&p, 1, wait);
		if (ready < 0 && errno == EINTR)
			continue;
		if (ready < 0)
		{
			*received = done;
			return FT_IO_ERROR;
		}
		if (ready == 0)
			break;
		ssize_t n = recv(link->fd, (char *)buffer + done, length - done, 0);
		if (n < 0 && errno == EINTR)
			continue;
		if (n <= 0)
		{
			*received = done;
			return FT_IO_ERROR;
		}
		done += (DWORD)n;
	}
	*received = done;
	return FT_OK;
}

/* FT_PURGE_RX drops the bytes that have come and not been read; nothing is held back on the
 * way out, so FT_PURGE_TX has nothing to drop. */
FT_STATUS FT_Purge(void *handle, DWORD mask)
{
	struct link *link = handle;
	if (link == NULL)
		return FT_INVALID_HANDLE;
	if (mask & FT_PURGE_RX)
	{
		char scrap[4096];
		ssize_t n;
		while ((n = recv(link->fd, scrap, sizeof scrap, MSG_DONTWAIT)) > 0)
			;
		if (n == 0)
			return FT_IO_ERROR;
	}
	return FT_OK;
}
