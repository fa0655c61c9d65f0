/* kernel32 stand-in: the few Windows kernel calls the parts make (Sleep, GetTickCount and the
 * mutex calls), doing the real work on Linux. Mono finds it as libkernel32.so beside the
 * assemblies for DllImport("kernel32"). */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>
#include <unistd.h>

void Sleep(uint32_t ms)
{
	usleep((useconds_t)ms * 1000);
}

uint32_t GetTickCount(void)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return (uint32_t)(now.tv_sec * 1000 + now.tv_nsec / 1000000);
}

/* A mutex may be taken again by the thread that holds it, as a Windows mutex may. */
void *CreateMutexA(void *attributes, int initialOwner, const char *name)
{
	pthread_mutexattr_t kind;
	pthread_mutex_t *mutex = malloc(sizeof *mutex);
	pthread_mutexattr_init(&kind);
	pthread_mutexattr_settype(&kind, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(mutex, &kind);
	pthread_mutexattr_destroy(&kind);
	if (initialOwner)
		pthread_mutex_lock(mutex);
	return mutex;
}

/* 0 when the object was taken, 258 when the wait timed out; 0xFFFFFFFF waits for ever. */
uint32_t WaitForSingleObject(void *handle, uint32_t ms)
{
	struct timespec until;
	if (ms == 0xFFFFFFFFu)
		return pthread_mutex_lock(handle) == 0 ? 0 : 0xFFFFFFFFu;
	clock_gettime(CLOCK_REALTIME, &until);
	until.tv_sec += ms / 1000;
	until.tv_nsec += (long)(ms % 1000) * 1000000;
	if (until.tv_nsec >= 1000000000) {
		until.tv_sec++;
		until.tv_nsec -= 1000000000;
	}
	return pthread_mutex_timedlock(handle, &until) == 0 ? 0 : 258;
}

int ReleaseMutex(void *handle)
{
	return pthread_mutex_unlock(handle) == 0;
}
