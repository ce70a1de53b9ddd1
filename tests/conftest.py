"""测试夹具：每个测试模块在空闲的回环端口上，用一份新的数据库副本启动站点（run.sh），
并提供按 WebForms 方式回发表单的小工具。"""
import html
import os
import re
import shutil
import socket
import subprocess
import tempfile
import time

import pytest
import requests

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))


def free_port():
    s = socket.socket()
    s.bind(('127.0.0.1', 0))
    port = s.getsockname()[1]
    s.close()
    return port


def utf8(r, *args, **kwargs):
    # Mono 不在 Content-Type 中给出 charset；页面按 UTF-8 输出（导出 Word 的页面另设 gb2312）
    if 'charset' not in r.headers.get('Content-Type', ''):
        r.encoding = 'utf-8'


class Site:
    def __init__(self, base, path):
        self.base = base
        self.path = path  # 站点目录（副本），测试可直接查看它写出的文件

    def url(self, page):
        return self.base + '/' + page

    def session(self):
        s = requests.Session()
        s.hooks['response'].append(utf8)
        return s

    def login(self, user_no='admin', password='admin', page='Admin_Login.aspx'):
        """经 Admin_Login.aspx 登录，返回已登录的会话与应答。"""
        s = self.session()
        r = post_form(s, self.url(page), {'tbxUserNo': user_no, 'txtPassword': password}, 'btnLogin')
        return s, r

    def db(self, name='Userdb.db'):
        import sqlite3
        return sqlite3.connect(os.path.join(self.path, name))


@pytest.fixture(scope='module')
def site():
    tmp = tempfile.mkdtemp(prefix='examsite.')
    path = os.path.join(tmp, 'site')
    shutil.copytree(os.path.join(ROOT, 'site'), path,
                    ignore=shutil.ignore_patterns('*.db', '*.dll.db', 'BackupExam', 'DbBackup', 'ImgDir_*', 'wrongtext.txt'))
    for sub in ('TKdb', 'ExamMaindb', 'ExamLog', 'UserTestdb'):
        for f in os.listdir(os.path.join(path, sub)):
            if f != '.gitkeep':
                os.remove(os.path.join(path, sub, f))
    port = free_port()
    env = dict(os.environ, SITE=path, NO_BUILD='1')
    log = open(os.path.join(tmp, 'run.log'), 'w')
    proc = subprocess.Popen(['bash', os.path.join(ROOT, 'run.sh'), str(port)], env=env,
                            stdout=log, stderr=subprocess.STDOUT, start_new_session=True)
    base = 'http://127.0.0.1:%d' % port
    deadline = time.time() + 120
    while True:
        try:
            if requests.get(base + '/Admin_Login.aspx', timeout=60).status_code == 200:
                break
        except requests.RequestException:
            pass
        if time.time() > deadline or proc.poll() is not None:
            raise RuntimeError('site did not start: ' + open(os.path.join(tmp, 'run.log')).read())
        time.sleep(1)
    yield Site(base, path)
    os.killpg(proc.pid, 15)
    proc.wait(timeout=30)
    shutil.rmtree(tmp, ignore_errors=True)


def hidden_fields(text):
    """页面中所有 input 的名称与值（含 __VIEWSTATE 等隐藏字段），以及选中的 select 值。"""
    fields = {}
    for m in re.finditer(r'<input\b[^>]*>', text, re.I):
        tag = m.group(0)
        name = re.search(r'\bname="([^"]*)"', tag)
        if not name:
            continue
        typ = (re.search(r'\btype="([^"]*)"', tag) or [None, 'text'])[1].lower()
        if typ in ('submit', 'button', 'image', 'file', 'reset'):
            continue
        if typ in ('checkbox', 'radio') and 'checked' not in tag:
            continue
        value = re.search(r'\bvalue="([^"]*)"', tag)
        fields[html.unescape(name.group(1))] = html.unescape(value.group(1)) if value else ('on' if typ in ('checkbox', 'radio') else '')
    for m in re.finditer(r'<select\b[^>]*name="([^"]*)"[^>]*>(.*?)</select>', text, re.I | re.S):
        opts = re.findall(r'<option\b([^>]*)>', m.group(2), re.I)
        chosen = [o for o in opts if 'selected' in o] or opts[:1]
        if chosen:
            v = re.search(r'value="([^"]*)"', chosen[0])
            fields[html.unescape(m.group(1))] = html.unescape(v.group(1)) if v else ''
    for m in re.finditer(r'<textarea\b[^>]*name="([^"]*)"[^>]*>(.*?)</textarea>', text, re.I | re.S):
        fields[html.unescape(m.group(1))] = html.unescape(m.group(2))
    return fields


def post_form(s, url, values, button=None, page=None, files=None, event_target=None, event_argument=''):
    """先 GET 页面（或用给出的应答 page），带上其隐藏字段回发 values；button 为按钮的 name。"""
    if page is None:
        page = s.get(url)
    fields = hidden_fields(page.text)
    fields.update(values)
    if button:
        fields[button] = fields.get(button, 'ok')
    if event_target:
        fields['__EVENTTARGET'] = event_target
        fields['__EVENTARGUMENT'] = event_argument
    return s.post(url, data=fields, files=files, headers={'Referer': url})
